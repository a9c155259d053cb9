/*
 * Builds a tile showing one combatant's battle state: a bordered background holding a vertically
 * centered stack with a name label and three progress bars. Each bar is bound through the screen's
 * binding manager to a property of the battle state, so the bars can follow that state without
 * further calls from this class. All of the work happens in the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Layout;
using MiveNix.Layout;
using MiveNix.Util;
using Border = MiveNix.Layout.Border;

namespace Taptitude.Screens
{
    public class DojomonTile : ZoomUIControl
    {
        /// <summary>
        /// Taken from the screen layer so the constructor can load fonts and create bindings.
        /// </summary>
        MiveNix.Screens.Screen _screen;
        Element _tileBackgroundElement;

        public DojomonBattleState BattleState
        {
            get;
            private set;
        }

        public DojomonTile( MiveNix.Screens.ScreenLayer screenLayer, DojomonBattleState battleState, BoundingRect bounds, Texture2D tileBackground, Thickness borderThickness, SpriteFont font ) :
            base( screenLayer )
        {
            _screen = screenLayer.Screen;
            Width = bounds.Width;
            Height = bounds.Height;

            BattleState = battleState;

            // The border is the tile's root child, and the stack is placed inside it, so the
            // background frames all of the content.
            _tileBackgroundElement = new Border( tileBackground, borderThickness );
            Children.Add( _tileBackgroundElement );
            
            var stack = new StackPanel( ) 
            { 
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center,
            };

            _tileBackgroundElement.Children.Add( stack );

            var nameText = new TextBlock( _screen.Content.Load<SpriteFont>( "Fonts\\nes_large" ) )
            {
                Scale = new Vector2( 0.55f ),
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness( 0, 0, 0, 3 )
            };

            // The name is passed to the sanitizer together with the width 180 and the label's own
            // font.
            nameText.Text = TaptitudeZoomUIBuilder.SanitizeText( battleState.Dojomon.Name, 180, nameText.Font );

            stack.Children.Add( nameText );

            // Lerp at 0.5 gives a color halfway between red and dark red, which distinguishes
            // health from the other bars.
            var healthProgress = new ProgressElement( _screen.Content )
            {
                Color = Color.Lerp( Color.Red, Color.DarkRed, 0.5f ),
                Width = 100,
                Height = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
            };

            stack.Children.Add( healthProgress );

            // This binds the bar's Progress to the battle state's HealthProgress by property name.
            _screen.BindingManager.CreateBinding( healthProgress, "Progress", battleState, "HealthProgress" );

            var apProgress = new ProgressElement( _screen.Content )
            {
                Color = Color.Lerp( Color.Blue, Color.LightBlue, 0.5f ),
                Width = 100,
                Height = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
            };

            stack.Children.Add( apProgress );

            _screen.BindingManager.CreateBinding( apProgress, "Progress", battleState, "APProgress" );

            var iceProgress = new ProgressElement( _screen.Content )
            {
                Color = Color.Lerp( Color.Yellow, Color.Orange, 0.5f ),
                Width = 100,
                Height = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
            };

            stack.Children.Add( iceProgress );

            // The stack shows, from top to bottom, the name, health, AP and initiative, in the
            // order the children were added.
            _screen.BindingManager.CreateBinding( iceProgress, "Progress", battleState, "InitiativeProgress" );
        }
    }
}
