/*
 * Transition running the ColorReveal technique of the ColorTransitions shader, inheriting the
 * color parameter handling of ColorTransition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    /// <summary>
    /// Base for shader transitions whose shader takes a color parameter, exposing it as an XNA
    /// Color read from and written straight to the shader.
    /// </summary>
    public class ColorTransition : ShaderTransition
    {
        EffectParameter _color;

        public Color Color
        {
            get 
            {
                Vector4 f = _color.GetValueVector4();
                return new Color(f);
            }
            set 
            {
                _color.SetValue(value.ToVector4());
            }
        }

        public ColorTransition(ScreenManager manager, string effect, string technique)
            : base(manager, effect, technique)
        {
            _color = _effect.Parameters["color"];
            // The default tint is a mid grey with zero alpha; the getter converts the stored
            // Vector4 back to a Color, so components come back rounded to bytes.
            _color.SetValue(new Vector4(0.333f, 0.333f, 0.333f, 0));
        }
    }
}
