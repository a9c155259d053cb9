/*
 * Shows a list of guesses as rows in a zoomable UI page, with the newest row at the top. History
 * builds one page with one group bound to an observable collection, so inserting into or clearing
 * that collection is what adds or removes rows. Each Guess row draws the guessed icons followed by
 * the wrong, close and correct counts. Clear and AddGuess are iterators, so their work happens
 * only when the returned sequence is enumerated.
 */
using System.Collections.Generic;
using MiveNix.Layout;
using MiveNix.Screens;
using Microsoft.Xna.Framework;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Util;
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    public class History : MiveNix.Layout.ZoomUI
    {
        private ObservableCollection<Guess> _guesses = new ObservableCollection<Guess>();
        private Group _group;
        private Page _page;

        public History(MiveNix.Screens.ScreenLayer screenLayer, float width, float height)
            : base(screenLayer, screenLayer.Screen.Content.Load<SpriteFont>("Fonts\\TaptitudeZoomUI"))
        {
            this.ShowNavigation = false;
            Width = width;
            Height = height;

            _page = new Page(screenLayer, "Guesses");
            _group = new Group(screenLayer, this.Font);
            // The item factory only casts, since every entry in the collection already is a Guess
            // item.
            _group.SetItemSource(_guesses, (ScreenLayer l, object o) => { return (ItemBase)o; });
            _page.AddGroup(_group);
            this.PushPage(_page);
        }

        public bool IgnoreInput { get { return _page.IgnoreInput; } set { _page.IgnoreInput = value; } }

        /// <summary>
        /// Because of the yield, calling this alone does nothing; the collection is emptied on the
        /// first MoveNext of the returned sequence.
        /// </summary>
        public IEnumerable<MiveNix.IOperation> Clear()
        {
            _guesses.Clear();
            yield break;
        }

        public IEnumerable<MiveNix.IOperation> AddGuess(IEnumerable<MiveNix.Graphics.Frame> icons, int correct, int close, int wrong)
        {
            var g = new Guess(this.ScreenLayer, icons, correct, close, wrong, this.Font);
            // Index 0 puts the newest guess at the top of the list.
            _guesses.Insert(0, g);
            // Keyboard navigation mode is switched on only around the focus change and then
            // restored, so the caller's mode is left as it was.
            var b = this.KeyboardNavigationMode;
            this.KeyboardNavigationMode = true;
            _group.ItemAtIndex(0).HasFocus = true;
            this.KeyboardNavigationMode = b;
            yield break;
        }
    }

    public class Guess : ItemBase
    {
        public Guess(MiveNix.Screens.ScreenLayer screenLayer,
            IEnumerable<MiveNix.Graphics.Frame> icons,
            int correct, int close, int wrong,
            SpriteFont font)
            : base(screenLayer)
        {
            Height = 35;
            this.HorizontalAlignment = MiveNix.Layout.HorizontalAlignment.Left;

            int width = 32;
            int i = 0;
            // Each icon is 32 square and shifted right by 35 per position, so the third icon (i =
            // 2) starts at x = 70.
            foreach (MiveNix.Graphics.Frame icon in icons)
            {
                var img = new MiveNix.Layout.Image(icon)
                {
                    Width = width,
                    Height = width,
                    Margin = new Thickness((width + 3) * i, 0, 0, 0)
                };
                this.Children.Add(img);
                i++;
            }

            // The counts sit at fixed x offsets 295, 325 and 355, at half font scale, in red for
            // wrong, goldenrod for close and green for correct.
            var wrongtb = new MiveNix.Layout.TextBlock(font)
            {
                Text = wrong.ToString(),
                Scale = new Vector2(0.5f),
                Color = Color.Red,
                Margin = new Thickness(295, 0, 0, 0)
            };
            this.Children.Add(wrongtb);

            var closetb = new MiveNix.Layout.TextBlock(font)
            {
                Text = close.ToString(),
                Scale = new Vector2(0.5f),
                Color = Color.Goldenrod,
                Margin = new Thickness(325, 0, 0, 0)
            };
            this.Children.Add(closetb);

            var correcttb = new MiveNix.Layout.TextBlock(font)
            {
                Text = correct.ToString(),
                Scale = new Vector2(0.5f),
                Color = Color.Green,
                Margin = new Thickness(355, 0, 0, 0)
            };
            this.Children.Add(correcttb);
        }
    }
}
