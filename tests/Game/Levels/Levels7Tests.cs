/*
 * Plays Solitaire and Craft Quiz through the running game by touch, and reads the screens' private
 * fields by reflection to decide what to do. For Solitaire, Read turns the dealt piles into a Deal
 * of integer cards, Solve finds a list of moves by depth-first search, and the test replays each
 * move as press, drag and release. After each move it checks the screen's piles against the Deal
 * that Apply predicts. For Craft Quiz, RoundAnswer finds whether the shown recipe is right, so
 * rounds one to three are answered right and rounds four and five wrong; the first miss is paid
 * past with credits and the second ends the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Screens;
using Taptitude.Sprites;
using Xunit;
using static Tests.Game.StartedGame;

namespace Tests.Game.Levels
{
    /// <summary>
    /// The card and quiz games: Solitaire is solved from the dealt cards and played by drags to
    /// its win; Craft Quiz answers a few rounds right, then one wrong, and ends the game.
    /// </summary>
    [Collection("game")]
    public class Levels7Tests
    {
        /// <summary>
        /// The shared fixture of the "game" collection; every test in that collection drives the
        /// same running game.
        /// </summary>
        private readonly StartedGame _game;
        public Levels7Tests(StartedGame game) { _game = game; }

        /// <summary>
        /// Sends one event for finger 0 at the window point of p, then advances the given number of
        /// frames so the screen handles it before the next event.
        /// </summary>
        private void Touch(TouchLocationState state, Vector2 p, int steps) { TouchScreen.Touch(0, state, _game.Window(p)); for (int i = 0; i < steps; i++) _game.Step(); }

        // Solitaire ----------------------------------------------------------------------------

        // A card is suit * 13 + value (Ace 0 .. King 12); hearts and diamonds (suits 0, 1) are red.
        private static int Card(CardSprite c) { return (int)c.Suit * 13 + (int)c.Value; }
        /// <summary>
        /// True when card may go on `on` in a column: `on` is one rank higher and the colours
        /// differ. For example, a 7 of suit 0 (6) on an 8 of suit 2 (33) gives 33 % 13 - 1 == 6,
        /// and suit 0 is red while suit 2 is not, so it fits. The Ace tests keep Aces out of column
        /// building.
        /// </summary>
        private static bool Fits(int card, int on) { return on % 13 != 0 && card % 13 != 0 && on % 13 - 1 == card % 13 && (on / 13 < 2) != (card / 13 < 2); }

        /// <summary>The dealt game: columns (face-down count, face-up cards), foundations by suit, stock and waste (top last).</summary>
        private class Deal
        {
            /// <summary>
            /// Each array slot stays null until Read or Clone fills it. Up is face-up cards with
            /// the top card last; only the count of Down enters Key.
            /// </summary>
            public List<int>[] Down = new List<int>[7], Up = new List<int>[7];
            /// <summary>
            /// Home[s] is the number of cards on suit s's foundation, which is also the value of
            /// the next card it takes (Ace 0). So Home[top / 13] == top % 13 means top can go home.
            /// </summary>
            public int[] Home = new int[4];
            public List<int> Stock = new List<int>(), Waste = new List<int>();

            public Deal Clone()
            {
                // Every list is copied so that Apply never changes a Deal that Solve or the test
                // still holds.
                var d = new Deal { Home = (int[])Home.Clone(), Stock = new List<int>(Stock), Waste = new List<int>(Waste) };
                for (int i = 0; i < 7; i++) { d.Down[i] = new List<int>(Down[i]); d.Up[i] = new List<int>(Up[i]); }
                return d;
            }

            public string Key()
            {
                // Used both as Solve's visited set entry and to compare the model with the screen;
                // hidden cards count only by their number.
                return string.Join("|", Enumerable.Range(0, 7).Select(i => Down[i].Count + ":" + string.Join(",", Up[i])))
                    + "#" + string.Join(",", Home) + "#" + string.Join(",", Stock) + "#" + string.Join(",", Waste);
            }

            /// <summary>
            /// Foundations need not be full: with nothing hidden and no stock or waste left, the
            /// screen finishes the rest itself (see the check after each move in the test).
            /// </summary>
            public bool Done { get { return Stock.Count == 0 && Waste.Count == 0 && Down.All(d => d.Count == 0); } }

            /// <summary>Moves: (-1,-1) draw; (from, to) with from 7 the waste, to 7 the foundations.</summary>
            public IEnumerable<(int from, int to)> Moves()
            {
                // The order of the moves steers the depth-first search. It tries foundation moves
                // first, then column moves that uncover a hidden card, then waste-to-column moves,
                // then the other column moves, and draws last. A value of 7 for c reads the
                // waste's top card.
                for (int c = 0; c <= 7; c++)
                {
                    var top = c == 7 ? (Waste.Count > 0 ? Waste[^1] : -1) : (Up[c].Count > 0 ? Up[c][^1] : -1);
                    if (top >= 0 && Home[top / 13] == top % 13)
                        yield return (c, 7);
                }
                // Holds column moves that uncover nothing. A whole pile is kept only when it goes
                // onto a non-empty column, so Kings are not shuffled between empty columns. A part
                // of a run is kept only when the card it leaves on top can then go home.
                var later = new List<(int, int)>();
                for (int f = 0; f < 7; f++)
                    for (int t = 0; t < 7; t++)
                    {
                        int k = Start(f, t);
                        // Moving the whole face-up pile off face-down cards lets a hidden card be
                        // turned, so the move is tried at once.
                        if (k == 0 && Down[f].Count > 0)
                            yield return (f, t);
                        else if (k == 0 && Up[t].Count > 0 || k > 0 && Home[Up[f][k - 1] / 13] == Up[f][k - 1] % 13)
                            later.Add((f, t));
                    }
                // An empty column takes only a King (value 12) from the waste.
                for (int t = 0; t < 7 && Waste.Count > 0; t++)
                    if (Up[t].Count > 0 ? Fits(Waste[^1], Up[t][^1]) : Down[t].Count == 0 && Waste[^1] % 13 == 12)
                        yield return (7, t);
                foreach (var m in later)
                    yield return m;
                // A draw is offered while stock or waste has cards; Apply recycles the waste when
                // the stock is empty.
                if (Stock.Count + Waste.Count > 0)
                    yield return (-1, -1);
            }

            /// <summary>Where the run that column t takes from column f starts, or -1.</summary>
            public int Start(int f, int t)
            {
                // Returns the index in Up[f] where the moving run begins.
                if (f == t || Up[f].Count == 0)
                    return -1;
                // An empty column takes only the whole face-up pile, and only when its first card
                // is a King.
                if (Up[t].Count == 0)
                    return Down[t].Count == 0 && Up[f][0] % 13 == 12 ? 0 : -1;
                return Up[f].FindIndex(c => Fits(c, Up[t][^1]));
            }

            public Deal Apply((int from, int to) m)
            {
                var d = Clone();
                if (m.from < 0)
                {
                    // An empty stock takes the waste back reversed, so cards come out again in the
                    // same order. Otherwise up to three cards move one at a time from the stock's
                    // end to the waste's end. For example, stock [..., a, b, c] puts c, b, a on
                    // the waste with a on top.
                    if (d.Stock.Count == 0) { d.Waste.Reverse(); d.Stock = d.Waste; d.Waste = new List<int>(); }
                    else for (int i = 0; i < 3 && d.Stock.Count > 0; i++) { d.Waste.Add(d.Stock[^1]); d.Stock.RemoveAt(d.Stock.Count - 1); }
                    return d;
                }
                var src = m.from == 7 ? d.Waste : d.Up[m.from];
                // Waste moves and foundation moves take one top card; other moves take the run
                // from Start, which is at least 0 for moves that Moves produced.
                int k = m.from == 7 || m.to == 7 ? src.Count - 1 : Start(m.from, m.to);
                var run = src.GetRange(k, src.Count - k);
                src.RemoveRange(k, src.Count - k);
                if (m.to == 7) d.Home[run[0] / 13]++; else d.Up[m.to].AddRange(run);
                // A column whose face-up cards are all gone turns its last hidden card up.
                if (m.from < 7 && d.Up[m.from].Count == 0 && d.Down[m.from].Count > 0)
                {
                    d.Up[m.from].Add(d.Down[m.from][^1]);
                    d.Down[m.from].RemoveAt(d.Down[m.from].Count - 1);
                }
                return d;
            }
        }

        /// <summary>Depth-first search over the deal; null when no way to clear it is found within the budget.</summary>
        private static List<(int, int)> Solve(Deal deal, HashSet<string> seen)
        {
            if (deal.Done)
                return new List<(int, int)>();
            // The seen set is shared by the whole search and never shrinks on backtracking.
            // Revisited states, such as endless redraw cycles, fail at once, and after 300000
            // states every branch fails.
            if (seen.Count > 300000 || !seen.Add(deal.Key()))
                return null;
            foreach (var m in deal.Moves())
            {
                var rest = Solve(deal.Apply(m), seen);
                // The plan is built back to front as the recursion returns.
                if (rest != null) { rest.Insert(0, m); return rest; }
            }
            return null;
        }

        private static List<CardSprite> Cards(CardContainerSprite c) { return Field<List<CardSprite>>(c, "_cards"); }

        private static Deal Read(DeckSprite draw, DeckSprite waste, List<KlondikeHomeDeckSprite> homes, List<KlondikeStackSprite> stacks)
        {
            var d = new Deal { Stock = Cards(draw).Select(Card).ToList(), Waste = Cards(waste).Select(Card).ToList() };
            foreach (var h in homes.Where(h => h.CardCount > 0))
                d.Home[(int)h.GetCard(0).Suit] = h.CardCount;
            for (int i = 0; i < 7; i++)
            {
                d.Down[i] = Cards(stacks[i]).Where(c => c.IsFacingDown).Select(Card).ToList();
                d.Up[i] = Cards(stacks[i]).Where(c => !c.IsFacingDown).Select(Card).ToList();
            }
            return d;
        }

        [Fact]
        public void Solitaire()
        {
            // Up to six deals are tried. An unsolved deal while attempt < 5 opens the level again
            // for a new deal.
            for (int attempt = 0; ; attempt++)
            {
                var screen = _game.OpenLevel("solitaire");
                var draw = Field<DeckSprite>(screen, "_drawDeck");
                var waste = Field<DeckSprite>(screen, "_playDeck");
                var homes = Field<List<KlondikeHomeDeckSprite>>(screen, "_homeBases");
                var stacks = Field<List<KlondikeStackSprite>>(screen, "_stacks");
                var root = Field<ScreenLayer>(screen, "_cardLayer").SpriteManager.Root;
                var deal = Read(draw, waste, homes, stacks);
                var plan = Solve(deal, new HashSet<string>());
                if (plan == null && attempt < 5)
                    continue;
                Assert.True(plan != null, "no deal of six could be solved");
                // The screen is idle when no animation is pending and no finger holds a drag (-1).
                Func<bool> idle = () => !Field<bool>(screen, "_fAnimationPending") && Field<int>(screen, "_dragTouchID") == -1;
                foreach (var m in plan)
                {
                    CardContainerSprite from = m.Item1 < 0 ? draw : m.Item1 == 7 ? waste : stacks[m.Item1];
                    // A non-empty column is pressed at its first card's position scaled into the
                    // container; the stock and the waste are pressed at their own position.
                    var press = from.Position + (from is KlondikeStackSprite && from.CardCount > 0 ? Cards(from)[0].Position * from.Scale : Vector2.Zero);
                    // A card put on a foundation bursts into particles that widen the pile's hit area over the waste for a second.
                    Assert.True(_game.RunUntil(() => (from != waste || homes.SelectMany(Cards).All(c => c.Children.Count == 1)) && root.HitTestPoint(press) == from, 3), "no press on " + m);
                    Touch(TouchLocationState.Pressed, press, 2);
                    // A draw is a tap on the stock; any other move is a drag.
                    if (m.Item1 >= 0)
                    {
                        // The finger moves past the drag tolerance, then the card or run is put on its target.
                        Touch(TouchLocationState.Moved, press + new Vector2(0, 10), 2);
                        var moving = Field<Sprite>(screen, "_selectedSprite");
                        var offset = Field<Vector2>(screen, "_dragPositionOffset");
                        Vector2 target;
                        if (m.Item2 == 7)
                        {
                            // The columns with the waste as an eighth list, so m.Item1 from 0 to 7
                            // picks the card being moved home from the Deal as it was before
                            // Apply.
                            var card = deal.Up.Concat(new[] { deal.Waste }).Select(l => l.Count > 0 ? l[^1] : -1).ElementAt(m.Item1);
                            // The foundation already holding that suit, or else the first empty
                            // one.
                            var home = homes.FirstOrDefault(h => h.CardCount > 0 && (int)h.GetCard(0).Suit == card / 13) ?? homes.First(h => h.CardCount == 0);
                            var floater = moving as KlondikeStackSprite;
                            // When a run of cards is dragged, its first card's offset is taken off
                            // so that the card lands on the foundation.
                            target = home.Position - (floater != null ? floater.GetCard(0).Position : Vector2.Zero);
                        }
                        else
                        {
                            var to = stacks[m.Item2];
                            target = to.Position + (to.CardCount > 0 ? to.GetCard(0).Position : Vector2.Zero);
                        }
                        // The grab offset is removed so that the dragged sprite ends on the
                        // target.
                        press = target - offset;
                        Touch(TouchLocationState.Moved, press, 2);
                    }
                    Touch(TouchLocationState.Released, press, 2);
                    // Once stock, waste and hidden cards are gone the game plays the rest itself, and stays busy.
                    var next = deal.Apply(m);
                    Assert.True(_game.RunUntil(idle, 3) || next.Done, "stuck after " + m + " " + deal.Key());
                    deal = next;
                    // A column left with its top card face down is tapped to turn it.
                    if (m.Item1 >= 0 && m.Item1 < 7 && stacks[m.Item1].CardCount > 0 && stacks[m.Item1].GetCard(0).IsFacingDown)
                    {
                        // The hidden top card is tapped at its scaled position in the column.
                        var p = stacks[m.Item1].Position + stacks[m.Item1].GetCard(0).Position * stacks[m.Item1].Scale;
                        Touch(TouchLocationState.Pressed, p, 2);
                        Touch(TouchLocationState.Released, p, 2);
                    }
                    if (deal.Done)
                        break;
                    // Checks the model against the screen after every move; a mismatch prints the
                    // move and both keys.
                    Assert.True(deal.Key() == Read(draw, waste, homes, stacks).Key(), m + "\n" + deal.Key() + "\n" + Read(draw, waste, homes, stacks).Key());
                }
                Assert.True(_game.RunUntil(() => screen.IsComplete, 30), "the cleared deal did not end the game");
                _game.Finish(screen, "solitaire");
                return;
            }
        }

        // Craft Quiz -----------------------------------------------------------------------------

        /// <summary>Whether the round on screen shows the recipe as it is (the check is right), read from the round's running sequence.</summary>
        private static bool RoundAnswer(object screen)
        {
            // Searches breadth-first through the fields of the running sequence processors, adding
            // nested operations, enumerators and processors to the queue. The first field whose
            // name contains "roundAnswer" holds the answer.
            var todo = new Queue<object>(Field<IEnumerable>(screen, "_executingSequenceProcessors").Cast<object>());
            while (todo.Count > 0)
            {
                var o = todo.Dequeue();
                foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    var v = f.GetValue(o);
                    if (f.Name.Contains("roundAnswer"))
                        return (bool)v;
                    if (v is MiveNix.IOperation || v is IEnumerator || v is MiveNix.SequenceProcessor)
                        todo.Enqueue(v);
                }
            }
            throw new InvalidOperationException("no round on screen");
        }

        [Fact]
        public void CraftQuiz()
        {
            var screen = _game.OpenLevel("craftquiz");
            // Three rounds answered right, the fourth wrong: the continue menu spends credits to go
            // on. The fifth wrong; the continue menu then ends the game.
            var store = MiveNix.Util.ServiceCache<Taptitude.Store.StoreService>.Get(_game.Game);
            for (int round = 1; round <= 5; round++)
            {
                Assert.True(_game.RunUntil(() => Field<Sprite>(screen, "_correctButton") != null, 15), "no round " + round);
                _game.Run(1.2);
                // True means the correct button is pressed. In round 2 with a wrong recipe, false
                // == true gives false, so the incorrect button is pressed and the answer is right.
                // In round 4 with a right recipe, true == false gives false, so the incorrect
                // button is pressed and the answer is wrong.
                bool check = RoundAnswer(screen) == round < 4;
                var button = Field<Sprite>(screen, check ? "_correctButton" : "_incorrectButton");
                Touch(TouchLocationState.Pressed, button.Position, 2);
                Touch(TouchLocationState.Released, button.Position, 2);
                Assert.True(_game.RunUntil(() => Field<Sprite>(screen, "_correctButton") == null, 30), "round " + round + " not answered");
                Assert.Equal(round < 4, Field<bool>(screen, "_answeredCorrect"));
                if (round == 4)
                {
                    Assert.True(_game.RunUntil(() => _game.Button("Continue with Credits") != null, 30), "no continue menu");
                    var credits = store.Credits;
                    _game.TapButton("Continue with Credits");
                    // The confirm page slides in over the paused game and shows in the 480-wide window.
                    Assert.True(_game.RunUntil(() => _game.ButtonOnScreen("Confirm"), 5), "no Confirm page on screen");
                    _game.TapButton("Confirm");
                    Assert.True(_game.RunUntil(() => !screen.IsPaused, 5), "Confirm did not go on");
                    // Going on from the continue menu costs 4 credits.
                    Assert.Equal(credits - 4, store.Credits);
                }
            }
            // After the fifth round's miss the continue menu offers End Game.
            Assert.True(_game.RunUntil(() => _game.Button("End Game") != null, 30), "no continue menu");
            Assert.True(screen.Score > 0, "score " + screen.Score);
            _game.TapButton("End Game");
            Assert.True(_game.RunUntil(() => screen.IsComplete, 5), "End Game did not end it");
            _game.Finish(screen, "craftquiz");
        }
    }
}
