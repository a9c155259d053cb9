/*
 * Contract for an ad driver that supplies an ad texture and can be queried, enabled or disabled.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Taptitude
{
    public interface IInneractiveAdDriver
    {
        Texture2D GetInneractiveTexture();

        bool IsInneractiveEnabled();
        void DisableInneractive();
        void EnableInneractive();
    }
}
