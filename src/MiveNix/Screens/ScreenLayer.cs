using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;

namespace MiveNix.Screens
{
    /// <summary>
    /// Represents a image layer of a screen which can have it's own sprite manager, layout manager, and filters.
    /// </summary>
    public class ScreenLayer
    {
        /// <summary>
        /// The effect slots stay null until assigned; Update skips an empty slot, and replacing a
        /// slot deactivates the old effect before the new one is activated.
        /// </summary>
        ScreenEffect _infixEffect;
        ScreenEffect _postfixEffect;
        List<Action<GameEngineTime>> _drawCallbacks;

        public ScreenLayer(Screen screen, CameraManager cameraManager)
        {
            Screen = screen;
            SpriteManager = new SpriteManager( this, cameraManager );
            LayoutManager = new LayoutManager(this);
        }

        /// <summary>
        /// Updates the components of this screen layer.
        /// </summary>
        public virtual void Update(GameEngineTime time)
        {
            SpriteManager.Update(time);
            LayoutManager.Update(time);

            if (InfixEffect != null)
                InfixEffect.Update(time);

            if (PostfixEffect != null)
                PostfixEffect.Update(time);
        }

        /// <summary>
        /// Draws the sprites within this layer.
        /// </summary>
        public virtual void Draw(GameEngineTime time)
        {
            SpriteManager.Draw(time);

            // The callback list is created lazily on the first AddDrawCallback, so layers without
            // callbacks never allocate it. Callbacks run after the sprites, in the order they were
            // added.
            if(_drawCallbacks != null)
                for( int i = 0; i < _drawCallbacks.Count; i ++ )
                    _drawCallbacks[i]( time );
        }

        /// <summary>
        /// Adds a callback to be executed en context within a draw cycle during the regular Draw call.
        /// </summary>
        public void AddDrawCallback(Action<GameEngineTime> callback)
        {
            if (_drawCallbacks == null)
                _drawCallbacks = new List<Action<GameEngineTime>>();
            _drawCallbacks.Add(callback);
        }

        /// <summary>
        /// Returns the screen that contains this screen layer.
        /// </summary>
        public Screen Screen { get; private set; }

        /// <summary>
        /// Returns the SpriteManager associated with this screen layer.
        /// </summary>
        public SpriteManager SpriteManager { get; private set; }

        /// <summary>
        /// Returns the LayoutManager associated with this screen layer.
        /// </summary>
        public LayoutManager LayoutManager { get; private set; }

        /// <summary>
        /// Gets or sets the ScreenEffect to be applied to this screen layer before the normal draw.
        /// </summary>
        public ScreenEffect InfixEffect
        {
            get
            {
                return _infixEffect;
            }
            set
            {
                // An effect is bound to one layer; assigning an effect built for another layer
                // throws and leaves the current effect active.
                if (value != null && value.ScreenLayer != this)
                    throw new InvalidOperationException();

                // The old effect is deactivated before the new one is activated, so at most one
                // infix effect is active at a time. Assigning null only deactivates.
                if( _infixEffect != null )
                    _infixEffect.Deactivate();
                _infixEffect = value;
                if( _infixEffect != null )
                    _infixEffect.Activate();
            }
        }

        /// <summary>
        /// Gets or sets the ScreenEffect to be applied to this screen layer after the normal draw.
        /// </summary>
        public ScreenEffect PostfixEffect
        {
            get
            {
                return _postfixEffect;
            }
            set
            {
                // The same ownership rule as InfixEffect applies: an effect built for a different
                // layer throws before the current effect is touched.
                if (value != null && value.ScreenLayer != this)
                    throw new InvalidOperationException();

                if( _postfixEffect != null )
                    _postfixEffect.Deactivate();
                _postfixEffect = value;
                if( _postfixEffect != null )
                    _postfixEffect.Activate();
            }
        }
    }
}
