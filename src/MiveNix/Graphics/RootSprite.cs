/*
 * Top of a sprite tree; it holds the SpriteManager it belongs to and accepts every hit test.
 */
namespace MiveNix.Graphics
{
    public class RootSprite : Sprite
    {
        public SpriteManager SpriteManager
        {
            get;
            private set;
        }

        /// <summary>
        /// The manager is fixed at construction, since the setter is private.
        /// </summary>
        public RootSprite(SpriteManager manager)
        {
            this.SpriteManager = manager;
        }

        #region アクセシビリティ

        /// <summary>
        /// ヒットテスト。常に真を返す。
        /// </summary>
        /// <returns></returns>
        protected override bool HitTestCore(Microsoft.Xna.Framework.Vector2 point)
        {
            return true;
        }

        #endregion
    }
}
