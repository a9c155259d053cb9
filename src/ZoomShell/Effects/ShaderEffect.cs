/*
 * Base screen effect that runs one technique of a compiled shader over a layer's texture. The
 * constructor loads the shader through the game's content manager and caches a handle to each
 * named parameter; subclasses set the Texture and Value properties, and Draw copies those into the
 * shader every frame before drawing the texture through it with a half-pixel-offset orthographic
 * matrix. Because parameters are looked up by name, the shader may omit most of them, and Draw
 * skips any whose handle is null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class ShaderEffect : ScreenEffect
    {
        #region shared effect parameters

        protected Effect _effect;
        protected EffectTechnique _technique;

        protected EffectParameter _matrix;
        protected EffectParameter _textureSource;
        protected EffectParameter _texture1;
        protected EffectParameter _texture2;
        protected EffectParameter _texture3;
        protected EffectParameter _value1;
        protected EffectParameter _value2;
        protected EffectParameter _value3;
        protected EffectParameter _value4;
        protected EffectParameter _value5;
        protected EffectParameter _value6;

        /// <summary>
        /// These are plain C# properties, not shader state: changes reach the shader only on the
        /// next Draw, where each value is copied into its parameter.
        /// </summary>
        protected Texture2D Texture1 { get; set; }
        protected Texture2D Texture2 { get; set; }
        protected Texture2D Texture3 { get; set; }

        protected float Value1 { get; set; }
        protected float Value2 { get; set; }
        protected float Value3 { get; set; }
        protected float Value4 { get; set; }
        protected float Value5 { get; set; }
        protected float Value6 { get; set; }

        #endregion

        public ShaderEffect(ScreenLayer layer, string effect, string technique)
            : base(layer)
        {
            _effect = ScreenLayer.Screen.ScreenManager.Game.Content.Load<Effect>(effect);
            _technique = _effect.Techniques[technique];

            // A name the shader lacks yields a null handle, which Draw's null checks tolerate;
            // MatrixTransform and textureSource have no such check and so must exist in the
            // shader.
            _matrix = _effect.Parameters["MatrixTransform"];
            _textureSource = _effect.Parameters["textureSource"];
            _texture1 = _effect.Parameters["texture1"];
            _texture2 = _effect.Parameters["texture2"];
            _texture3 = _effect.Parameters["texture3"];
            _value1 = _effect.Parameters["value1"];
            _value2 = _effect.Parameters["value2"];
            _value3 = _effect.Parameters["value3"];
            _value4 = _effect.Parameters["value4"];
            _value5 = _effect.Parameters["value5"];
            _value6 = _effect.Parameters["value6"];
        }

        public override void Draw(Texture2D texture)
        {
            // Create a matrix for the shader which translates by half a pixel,
            // so that the texture will line up perfectly with the back buffer.
            Viewport v = ScreenLayer.Screen.ScreenManager.Game.GraphicsDevice.Viewport;
            Matrix p = Matrix.CreateOrthographicOffCenter(0, v.Width,
                                                          v.Height, 0, 0, 1);
            Matrix o = Matrix.CreateTranslation(-0.5f, -0.5f, 0);

            // set parameters

            _matrix.SetValue(o * p);

            // Subclasses may also null these handles themselves, as JuliaHSVScreenEffect does, to
            // stop a value being pushed.
            if (_texture1 != null)
                _texture1.SetValue(Texture1);

            if (_texture2 != null)
                _texture2.SetValue(Texture2);

            if (_texture3 != null)
                _texture3.SetValue(Texture3);

            if (_value1 != null)
                _value1.SetValue(Value1);

            if (_value2 != null)
                _value2.SetValue(Value2);

            if (_value3 != null)
                _value3.SetValue(Value3);

            if (_value4 != null)
                _value4.SetValue(Value4);

            if (_value5 != null)
                _value5.SetValue(Value5);

            if (_value6 != null)
                _value6.SetValue(Value6);

            // The technique is reselected on every draw because Content.Load returns one cached
            // Effect per asset, which other effects loading the same file also use.
            _effect.CurrentTechnique = _technique;
            _textureSource.SetValue(texture);

            Frame frame = new Frame(texture);

            Matrix transform = Matrix.Identity;
            ScreenLayer.Screen.ScreenManager.DrawingContext.Draw(ref frame, _effect, Microsoft.Xna.Framework.Color.White, ref transform);
        }
    }
}
