/*
 * Base for transitions that blend two screen textures with one technique of a compiled shader. The
 * constructor loads the shader and caches parameter handles by name; Draw sets the half-pixel
 * projection, selects the technique, binds both screens as textureSource1 and textureSource2 and
 * draws a single quad through the shader, while the progress parameter is fed from the Progress
 * setter rather than from Draw. Unlike ShaderEffect, the Texture and Value properties write
 * straight into the shader.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class ShaderTransition : ScreenTransition
    {
        #region shared effect parameters

        protected Effect _effect;
        protected EffectTechnique _technique;

        private EffectParameter _matrix;
        private EffectParameter _progress;
        private EffectParameter _textureSource1;
        private EffectParameter _textureSource2;
        private EffectParameter _texture1;
        private EffectParameter _texture2;
        private EffectParameter _texture3;
        private EffectParameter _value1;
        private EffectParameter _value2;
        private EffectParameter _value3;
        private EffectParameter _value4;

        /// <summary>
        /// These read and write the shader parameter directly with no null check, so a subclass may
        /// only use the ones its technique declares; CircleStretch, for instance, relies on value1
        /// to value3.
        /// </summary>
        protected Texture2D Texture1
        {
            get { return _texture1.GetValueTexture2D(); }
            set { _texture1.SetValue(value); }
        }
        protected Texture2D Texture2
        {
            get { return _texture2.GetValueTexture2D(); }
            set { _texture2.SetValue(value); }
        }
        protected Texture2D Texture3
        {
            get { return _texture3.GetValueTexture2D(); }
            set { _texture3.SetValue(value); }
        }

        protected float Value1
        {
            get { return _value1.GetValueSingle(); }
            set { _value1.SetValue(value); }
        }
        protected float Value2
        {
            get { return _value2.GetValueSingle(); }
            set { _value2.SetValue(value); }
        }
        protected float Value3
        {
            get { return _value3.GetValueSingle(); }
            set { _value3.SetValue(value); }
        }
        protected float Value4
        {
            get { return _value4.GetValueSingle(); }
            set { _value4.SetValue(value); }
        }

        #endregion

        public ShaderTransition(ScreenManager manager, string effect, string technique)
            : base(manager)
        {
            // Content.Load returns the cached Effect for an asset already loaded, so transitions
            // built on the same shader file share one Effect and its parameter values; Draw
            // reselects the technique for that reason.
            _effect = manager.Game.Content.Load<Effect>(effect);
            _technique = _effect.Techniques[technique];

            _matrix = _effect.Parameters["MatrixTransform"];
            _textureSource1 = _effect.Parameters["textureSource1"];
            _textureSource2 = _effect.Parameters["textureSource2"];
            _texture1 = _effect.Parameters["texture1"];
            _texture2 = _effect.Parameters["texture2"];
            _texture3 = _effect.Parameters["texture3"];
            _value1 = _effect.Parameters["value1"];
            _value2 = _effect.Parameters["value2"];
            _value3 = _effect.Parameters["value3"];
            _value4 = _effect.Parameters["value4"];
        }

        public override void Draw(Texture2D texture1, Texture2D texture2)
        {
            // Create a matrix for the shader which translates by half a pixel,
            // so that the texture will line up perfectly with the back buffer.
            Viewport v = ScreenManager.Game.GraphicsDevice.Viewport;
            Matrix p = Matrix.CreateOrthographicOffCenter(0, v.Width,
                                                          v.Height, 0, 0, 1);
            Matrix o = Matrix.CreateTranslation(-0.5f, -0.5f, 0);

            _matrix.SetValue(o * p);
            _effect.CurrentTechnique = _technique;

            // With TransitionOut set the inputs swap roles: passed (A, B), the shader gets B as
            // textureSource1 and A as textureSource2.
            _textureSource1.SetValue(TransitionOut ? texture2 : texture1);
            _textureSource2.SetValue(TransitionOut ? texture1 : texture2);

            // The quad is sized from whichever texture went to textureSource1, and the shader
            // samples both sources across it.
            Texture2D tex = TransitionOut ? texture2 : texture1;           
            Frame firstFrame = new Frame(tex);

            Matrix transform = Matrix.Identity;           
            ScreenManager.DrawingContext.Draw(ref firstFrame, _effect, Microsoft.Xna.Framework.Color.White, ref transform);
        }

        private void EnsureProgress()
        {
            // make sure progress parameter exists since we use it in our custom setter
            if (_progress == null)
                _progress = _effect.Parameters["progress"];
        }

        /// <summary>
        /// The progress handle is fetched once on the first set and cached; EffectiveProgress is
        /// read and sent to the shader before base.Progress is assigned the new value.
        /// </summary>
        public override float Progress
        {
            get { return base.Progress; }
            set
            {
                EnsureProgress();
                _progress.SetValue(EffectiveProgress);
                base.Progress = value;
            }
        }
    }
}
