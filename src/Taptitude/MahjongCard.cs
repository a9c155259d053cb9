/*
 * Draws one mahjong tile as a sprite tree and animates its selection, error flash and removal. The
 * constructor puts the icon frame on a dark-gray tile sprite. AddToScreen must run before
 * RemoveFromScreen, because removal reads the stored layer. Select, Unselect and
 * IncorrectSelection tween the tile sprite's colour. The _inAnimation flag is raised only by
 * IncorrectSelection, and while it is up all three calls do nothing.
 */
namespace Taptitude {
    using MiveNix.Graphics;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using MiveNix.Animation;
    using MiveNix.Screens;
    using Taptitude.Screens;
    
    public class MahjongCard : Sprite {
        /// <summary>
        /// Tile background whose Color the tweens change; it parents the icon so both move
        /// together.
        /// </summary>
        private FrameSprite _contentSprite;
        
        private FrameSprite _iconSprite;
        
        private ScreenLayer _layer;
        
        private ClockManager _clockManager;
        
        /// <summary>
        /// True only while an IncorrectSelection flash runs; every tween's Complete handler clears
        /// it.
        /// </summary>
        private bool _inAnimation;
        
        private Color _defaultColor = Color.DarkGray;
        
        public MahjongCard(ClockManager clockManager, Microsoft.Xna.Framework.Content.ContentManager content, Frame image) {
            this._clockManager = clockManager;
            // Tag holds the icon's texture, so cards built from frames sharing one texture carry
            // the same Tag.
            this.Tag = image.Texture;
            Frame cardImage = new Frame(content.Load<Texture2D>("Images\\Cards\\MahjongTile"));
            this._contentSprite = new FrameSprite(cardImage);
            this._contentSprite.Color = _defaultColor;
            this._iconSprite = new FrameSprite(image);
            this._iconSprite.Position = new Vector2(-5f, -7f);
            this._contentSprite.Children.Add(_iconSprite);
            this.Children.Add(_contentSprite);
        }
        
        public bool IsRemoved {
            get;
            protected set;
        }
        
        public bool IsSelected {
            get;
            set;
        }
        
        public void AddToScreen(ScreenLayer layer) {
            this._layer = layer;
            this._layer.SpriteManager.Root.Children.Add(this);
        }
        
        public void RemoveFromScreen() {
            IsRemoved = true;
            // The fade starts from the default gray, not the tile's current colour, so any
            // selection tint is dropped as removal begins.
            Color currentColor1 = _defaultColor;
            Color currentColor2 = this._iconSprite.Color;
            Vector2 currentScale = this.Scale;
            float currentRotation = this.Rotation;
            // The card leaves its layer at once. The fade runs on the UI layer only when the
            // screen is a MahjongScreen; otherwise the card just vanishes.
            this._layer.SpriteManager.Root.Children.Remove(this);
            MahjongScreen screen = this._layer.Screen as MahjongScreen;
            if ((screen != null)) {
                screen.UILayer.SpriteManager.Root.Children.Add(this);
                FloatFromToAnimation decreaseInValue = new FloatFromToAnimation(_clockManager);
                decreaseInValue.From = 1f;
                decreaseInValue.To = 0f;
                decreaseInValue.Duration = 0.5;
                // f runs from 1 to 0 over half a second. Colours are scaled by f, scale grows to
                // three times, and rotation gains 4(1-f)/(f+0.4). For example, f=0.5 gives scale
                // ×2 and +2.22, and f=0 gives scale ×3 and +10.
                decreaseInValue.Apply = delegate(float f) {
                    this._contentSprite.Color = (currentColor1 * f);
                    this._iconSprite.Color = (currentColor2 * f);
                    this.Scale = currentScale * (1f + (2f * (1f - f)));
                    this.Rotation = currentRotation + (4f * (1f - f) / (f + 0.4f));
                };
                FloatFromToAnimation animation = decreaseInValue;
                // Detaches the card from the UI layer once the fade ends.
                animation.Complete += (s,e) => {
                    screen.UILayer.SpriteManager.Root.Children.Remove(this);
                };
                animation.Start();
            }
        }
        
        public void Select(ClockManager clockMan, float beginOffset, Color color) {
            if (!_inAnimation) {
                ColorFromToAnimation animation = new ColorFromToAnimation(clockMan);
                // Starts from the default gray whatever the current tint is.
                animation.From = _defaultColor;
                animation.To = color;
                animation.BeginOffset = beginOffset;
                animation.Duration = 0.4f;
                animation.ProgressTransform = ProgressTransforms.Snake;
                animation.Apply = v => this._contentSprite.Color = v;
                animation.Start();
                animation.Complete += (s,e) => _inAnimation = false;
                IsSelected = true;
            }
        }
        
        public void Unselect(ClockManager clockMan, float beginOffset) {
            if (!_inAnimation) {
                ColorFromToAnimation animation = new ColorFromToAnimation(clockMan);
                // Starts from the colour shown now, so an unselect during a running tween
                // continues from that point.
                animation.From = this._contentSprite.Color;
                animation.To = _defaultColor;
                animation.BeginOffset = beginOffset;
                animation.Duration = 0.4f;
                animation.ProgressTransform = ProgressTransforms.Snake;
                animation.Apply = v => this._contentSprite.Color = v;
                animation.Complete += (s,e) => _inAnimation = false;
                animation.Start();
                IsSelected = false;
            }
        }
        
        public void IncorrectSelection(ClockManager clockMan, float beginOffset, Color color) {
            if (!_inAnimation) {
                // Raised before the tween, so other calls are ignored until Complete clears it.
                _inAnimation = true;
                ColorFromToAnimation animation = new ColorFromToAnimation(clockMan);
                // Flashes from the current colour toward color; IsSelected is left as it was.
                animation.From = this._contentSprite.Color;
                animation.To = color;
                animation.BeginOffset = beginOffset;
                animation.Duration = 0.2f;
                animation.AutoReverse = true;
                animation.ProgressTransform = ProgressTransforms.Snake;
                animation.Apply = v => this._contentSprite.Color = v;
                animation.Complete += (s,e) => _inAnimation = false;
                animation.Start();
            }
        }
    }
}
