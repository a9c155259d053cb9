/*
 * An item holding a single image built from the given frame, centred horizontally and keeping its
 * aspect ratio.
 */
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace MiveNix.Layout
{
    public class ImageItem : ItemBase
    {
        public ImageItem(ScreenLayer layer, Frame frame)
            : base(layer)
        {
            this.Image = new Image(frame) { HorizontalAlignment = HorizontalAlignment.Center, ShouldMaintainAspectRatio = true };
            this.Children.Add(this.Image);
        }

        public Image Image { get; set; }
    }
}
