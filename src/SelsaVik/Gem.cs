using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik
{
	public class Gem
	{
		// Animations
		private Animation animation;
		private AnimationPlayer sprite;
		private Vector2 origin;

		private string collectedSound;

		/// <summary>
		/// Determines whether the specified gem is power up.
		/// </summary>
		/// <value>
		/// <c>true</c> if the specified gem is power up; otherwise, <c>false</c>.
		/// </value>
		public bool IsPowerUp { get; private set; }
		public readonly int PointValue;
		public readonly Color Color;


		// Physics state
		private Vector2 basePosition;

		private Level level;
		public Level Level { get { return level; } }

		/// <summary>
		/// Gets the gem's center position in the world.
		/// </summary>
		public Vector2 Position { get { return basePosition; } }

		/// <summary>
		/// Gets a circle which bounds this gem in world space.
		/// </summary>
		public Circle BoundingCircle { get { return new Circle(Position, Tile.Width / 3f); } }

		/// <summary>
		/// Initializes a new Gem.
		/// </summary>
		public Gem(Level level, Vector2 position, bool isPowerUp)
		{
			this.level = level;
			this.basePosition = position;
			this.IsPowerUp = isPowerUp;

			// set collect values based on type
			if ( IsPowerUp )
			{
				// A power-up gem is worth 10 points and drawn red. A plain gem is worth 1 and
				// drawn white.
				this.PointValue = 10;
				this.Color = Color.Red;
			}
			else
			{
				this.PointValue = 1;
				this.Color = Color.White;
			}

			// Load animations
			LoadContent();
		}

		/// <summary>
		/// Loads the coin animation and sets the collected sound
		/// </summary>
		public void LoadContent()
		{
			// Load animations
			animation = new Animation(Level.Content.Load<Texture2D>("Sprites\\Coin"), 1 / 2.5f, true);
			origin = new Vector2(animation.FrameWidth / 2.0f, animation.FrameHeight / 2.0f);

			collectedSound = "Sounds\\PelletGet";

			sprite.PlayAnimation(animation);

			// Draw depth close to 1.
			sprite.Layer = 0.999f;
		}

		public void Update(float gameTime)
		{
		}

		/// <summary>
		/// Draws a gem in the appropriate color.
		/// </summary>
		public void Draw(float elapsed, SpriteBatch spriteBatch)
		{
			// Draw that sprite.
			sprite.Draw(elapsed, spriteBatch, Position, SpriteEffects.None, Color);
		}
	}
}
