/*
 * Plays frame animations chosen by name from a dictionary of frame arrays and draws the frame that
 * the current AnimationData reports. Play(string, bool) replaces that playback state. Seek, Pause,
 * Play() and Update forward to it, so they act on the animation chosen last. Attaching adds the
 * sprite to the sprite manager's AnimationSprites, and detaching removes it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using MiveNix.Core;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    /// <summary>
    /// スプライトアニメーション
    /// </summary>
    public class AnimationSprite : Sprite
    {
        private AnimationData _animationData;
        private Dictionary<string, Frame[]> _animationSet;

        /// <summary>
        /// Starts the first animation the dictionary enumerates, looping. An empty dictionary makes
        /// First throw, so at least one entry is needed.
        /// </summary>
        public AnimationSprite(Dictionary<string, Frame[]> animationSet)
        {
            _animationSet = animationSet;

            this.Play(_animationSet.Keys.First(), true);
        }

        #region 描画

        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            Frame frame = _animationData.CurrentFrame;
            context.Draw(ref frame, this.Color, ref transform);
        }

        #endregion

        #region 境界矩形計算

        /// <summary>
        /// Bounds run from -CenterPoint across the source size. For example, a 32x48 frame centred
        /// at (16,48) gives (-16,-48) to (16,0).
        /// </summary>
        public override BoundingRect GetCoreBoundingRect()
        {
            Frame frame = _animationData.CurrentFrame;
            Vector2 min = -frame.CenterPoint;
            return new BoundingRect(min, min + new Vector2(frame.SourceRect.Width, frame.SourceRect.Height));
        }

        #endregion

        #region アニメーションの制御

        /// <summary>
        /// A name missing from the set throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public void Play(string animation, bool loop)
        {
            _animationData = new AnimationData(_animationSet[animation], loop);
        }

        public void Seek(int frame)
        {
            _animationData.Seek(frame);
        }

        public void Pause()
        {
            _animationData.Pause();
        }

        public void Play()
        {
            _animationData.Play();
        }

        public void Update(GameEngineTime time)
        {
            _animationData.Update();
        }

        #endregion

        #region マネージャーへの登録・登録解除

        protected internal override void OnAttached()
        {
            base.OnAttached();
            this.GetSpriteManager().AnimationSprites.Add(this);
        }

        protected internal override void OnDetached()
        {
            this.GetSpriteManager().AnimationSprites.Remove(this);
            base.OnDetached();
        }

        #endregion
    }
}
