/*
 * Draws the shooter's overlay for a ParticleShooterScreen: mini-ship, mine, enemy, boss and player
 * sprites, the boss, shield and energy bars with low-level warnings, the SHIPS and ENERGY buttons,
 * and a column of eight element buttons that slides right by powerUpPercOff. Update eases the
 * displayed health and energy toward the ships' real values, and Draw passes both the real and
 * eased values to the bars. ClickOn hit-tests the button list built in the constructor, and a hit
 * Button calls its handler with its Data. AnimateOn and AnimateOff drive the slide and hold
 * menuTransitioning while they run, so clicks are ignored mid-slide. Element counts are read from
 * the public NumElements array, which this class never writes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Source.Screens.Games.ParticleShooter;

namespace Taptitude.Screens
{
	public class UserInterfaceLayer : ScreenLayer
	{
		/// <summary>
		/// A clickable screen rectangle; when Offset is true it belongs to the sliding element
		/// column and is only hit-tested while that column is fully shown.
		/// </summary>
		public class Button
		{
			public bool Offset;
			public Object Data;
			public Rectangle Rectangle;
			public Action<Object> OnClicked;

			/// <summary>
			/// Bounds are inclusive on all four edges, and a hit returns true even without an
			/// OnClicked handler, so such a button still takes the click.
			/// </summary>
			public Boolean TestClick(Vector2 position)
			{
				if (Rectangle.Top <= position.Y && Rectangle.Bottom >= position.Y &&
					Rectangle.Left <= position.X && Rectangle.Right >= position.X)
				{
					if (OnClicked != null)
					{
						OnClicked(Data);
					}
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Per-Update step sizes used to ease the displayed bars; energy moves ten times slower
		/// than health.
		/// </summary>
		private const float healthRate = 0.05f, ammoRate = 0.005f;
		/// <summary>
		/// Starts true, so ClickOn ignores every click until the first AnimateOn or AnimateOff
		/// animation completes.
		/// </summary>
		private Boolean menuTransitioning = true;
		private float currBossHealth, currHealth, currAmmo;
		/// <summary>
		/// Fraction of the element column slid off screen: 0 is fully shown, 1 fully hidden, values
		/// between during the slide.
		/// </summary>
		private float powerUpPercOff, upgradePercOff;
		private List<Button> buttons = new List<Button>();
		private SpriteBatch spriteBatch;
		private ParticleShooterScreen screen;
		public float CurrentHealth {
			get {
				return currHealth;
			}
		}
		public float CurrentAmmo {
			get {
				return currAmmo;
			}
		}
		/// <summary>
		/// Per-element counts for indexes 0 to 7, shown on the element buttons and checked by
		/// consumeElement before a power-up is used.
		/// </summary>
		public int[] NumElements = new int[8];
		public UserInterfaceLayer(ParticleShooterScreen screen, CameraManager cameraManager, SpriteBatch spriteBatch)
			: base(screen, cameraManager)
		{
			this.screen = screen;
			this.spriteBatch = spriteBatch;

			// Hit areas are fixed; the element rectangles line up with the drawn icons only when
			// powerUpPercOff is 0, where Draw puts each icon at x 416 + 12 = 428, and Offset
			// disables them otherwise. For i = 2 the button covers y 252 to 316.
			buttons.Add(new Button() { Rectangle = new Rectangle(0, 728, 96, 64), OnClicked = upgradeMenu });
			buttons.Add(new Button() { Rectangle = new Rectangle(384, 728, 96, 64), OnClicked = toggleMenu });
			for (int i = 0; i < 8; i++)
			{
				buttons.Add(new Button() { Rectangle = new Rectangle(428, 92 + i * 80, 64, 64), Data = i, Offset = true, OnClicked = consumeElement });
			}
		}
		private void consumeElement(Object data)
		{
			// Data is the button index 0 to 7 boxed in the constructor; it serves as the power-up
			// type, the name index and, shifted by one, the colour index.
			int elemNum = (int)data;
			if (NumElements[elemNum] > 0)
			{
				// Activate Power!
				screen.PlayerShip.PowerUp = (Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType)elemNum;

				// Set NumElements
				screen.RemoveElement(elemNum, 1);

				// Flash Message
				var fadeOutSprite = new TextSprite(screen.LargeFont);
				fadeOutSprite.Text = Source.Screens.Games.ParticleShooter.PowerUp.PowerUpNames[elemNum];
				// Colour index 0 is what Draw uses for no power-up, so element n takes entry n +
				// 1.
				fadeOutSprite.Color = screen.PixelContent.MediumColors[elemNum + 1];
				fadeOutSprite.Position = new Vector2(240, 758);
				SpriteManager.Root.Children.Add(fadeOutSprite);
				// The name rises 32 pixels from y 758 over one second, and the sprite is removed
				// from the root when the animation completes.
				var animation = new FloatFromToAnimation(Screen.ClockManager);
				animation.From = 0;
				animation.To = 1f;
				animation.Duration = 1.0;
				animation.ProgressTransform = ProgressTransforms.Snake;
				animation.Apply = (v) =>
				{
					fadeOutSprite.Position = new Vector2(fadeOutSprite.Position.X, 758 - 32 * v);
				};
				animation.Complete += (s, e) =>
				{
					SpriteManager.Root.Children.Remove(fadeOutSprite);
				};
				animation.Start();
			}
		}
		private void upgradeMenu(object data)
		{
			// The upgrade menu opens only while upgradePercOff is at or below zero.
			if (upgradePercOff <= 0)
			{
				this.screen.ShowUpgradeMenu();
			}
		}
		private void toggleMenu(object data)
		{
			// A fully shown column (0) slides out; any other value slides it back in.
			if (powerUpPercOff <= 0)
			{
				AnimateOff();
			}
			else
			{
				AnimateOn();
			}
		}
		public void AnimateOff()
		{
			// Runs powerUpPercOff from 0 to 1 over half a second; menuTransitioning stays set
			// until Complete fires, blocking ClickOn meanwhile.
			menuTransitioning = true;
			var animation = new FloatFromToAnimation(Screen.ClockManager);
			animation.From = 0f;
			animation.To = 1f;
			animation.Duration = 0.5;
			animation.ProgressTransform = ProgressTransforms.Snake;
			animation.Apply = (v) =>
			{
				this.powerUpPercOff = v;
			};
			animation.Complete += (s, e) =>
			{
				menuTransitioning = false;
			};
			animation.Start();
		}
		public void AnimateOn()
		{
			// Reverse of AnimateOff: powerUpPercOff runs from 1 back to 0.
			menuTransitioning = true;
			var animation = new FloatFromToAnimation(Screen.ClockManager);
			animation.From = 1f;
			animation.To = 0f;
			animation.Duration = 0.5;
			animation.ProgressTransform = ProgressTransforms.Snake;
			animation.Apply = (v) =>
			{
				this.powerUpPercOff = v;
			};
			animation.Complete += (s, e) =>
			{
				menuTransitioning = false;
			};
			animation.Start();
		}
		public void AddElement(int elemNum, int amount)
		{
			// The count itself is kept by the screen; this layer only adds feedback.
			screen.AddElement(elemNum, amount);

			// While the column is even partly hidden its counts cannot be read, so a "+amount"
			// label rises 32 pixels from y 716 above the ENERGY button for half a second.
			if (powerUpPercOff > 0)
			{
				var fadeOutSprite = new TextSprite(screen.LargeFont);
				fadeOutSprite.Color = screen.PixelContent.MediumColors[elemNum + 1];
				fadeOutSprite.Text = "+" + amount;
				fadeOutSprite.Position = new Vector2(440, 716);
				fadeOutSprite.HorizontalAlignment = TextHorizontalAlignment.Left;
				SpriteManager.Root.Children.Add(fadeOutSprite);
				var animation = new FloatFromToAnimation(Screen.ClockManager);
				animation.From = 0;
				animation.To = 1f;
				animation.Duration = 0.5;
				animation.ProgressTransform = ProgressTransforms.Snake;
				animation.Apply = (v) =>
				{
					fadeOutSprite.Position = new Vector2(fadeOutSprite.Position.X, 716 - 32 * v);
				};
				animation.Complete += (s, e) =>
				{
					SpriteManager.Root.Children.Remove(fadeOutSprite);
				};
				animation.Start();
			}
		}
		public Boolean ClickOn(Vector2 position)
		{
			// While a slide runs no button receives the click and false is returned.
			if (menuTransitioning)
			{
				return false;
			}
			// Buttons are tested in list order and the first hit ends the search, so overlapping
			// buttons resolve to the one added first.
			foreach (Button b in buttons)
			{
				if (!b.Offset || powerUpPercOff <= 0)
				{
					if (b.TestClick(position))
					{
						return true;
					}
				}
			}
			return false;
		}
		public override void Update(GameEngineTime time)
		{
			base.Update(time);
			// Each bar value moves toward its target by a fixed step per call and snaps once
			// within one step. Example: boss health 0.5 shown as 0.72 goes 0.67, 0.62, 0.57, 0.52,
			// then with diff -0.02 snaps to 0.5 on the fifth Update.
			float diff;
			if (screen.BossShip != null)
			{
				diff = screen.BossShip.Health - currBossHealth;
				if (diff < healthRate && diff > -healthRate)
				{
					currBossHealth = screen.BossShip.Health;
				}
				else if (diff > 0)
				{
					currBossHealth += healthRate;
				}
				else
				{
					currBossHealth -= healthRate;
				}
			}
			if (screen.PlayerShip != null)
			{
				diff = screen.PlayerShip.Ammo - currAmmo;
				// Energy uses the smaller 0.005 step, so a full 0 to 1 change takes about 200
				// Updates.
				if (diff < ammoRate && diff > -ammoRate)
				{
					currAmmo = screen.PlayerShip.Ammo;
				}
				else if (diff > 0)
				{
					currAmmo += ammoRate;
				}
				else
				{
					currAmmo -= ammoRate;
				}
				diff = screen.PlayerShip.Health - currHealth;
				if (diff < healthRate && diff > -healthRate)
				{
					currHealth = screen.PlayerShip.Health;
				}
				else if (diff > 0)
				{
					currHealth += healthRate;
				}
				else
				{
					currHealth -= healthRate;
				}
			}
		}
		public override void Draw(GameEngineTime time)
		{
			// Everything below is drawn in one SpriteBatch pass through the drawing context's
			// viewport matrix.
			Screen.ScreenManager.DrawingContext.SetClip();

			// Draw enemies
			spriteBatch.Begin(
				SpriteSortMode.Deferred,
				BlendState.AlphaBlend,
				null,
				null,
				Screen.ScreenManager.DrawingContext.GraphicsDevice.RasterizerState,
				null,
				Screen.ScreenManager.DrawingContext.ViewportMatrix);

			// With Deferred sorting, draw order is call order, so the boss and player ships drawn
			// later appear over mini ships, mines and enemies.
			foreach (int key in screen.PlayerMiniShips.Keys)
			{
				SmallShip ship = screen.PlayerMiniShips[key];
				DrawSprite(ship.Sprite, spriteBatch, Vector2.Zero, 0f, 1f);
			}
			foreach (Mine mine in screen.Mines)
			{
				DrawSprite(mine.Sprite, spriteBatch, Vector2.Zero, 0f, 1f);
			}
			foreach (EnemyShip ship in screen.Enemies)
			{
				DrawSprite(ship.Sprite, spriteBatch, Vector2.Zero, 0f, 1f);
			}
			if (screen.BossShip != null)
			{
				if (screen.BossShip.Alive)
				{
					DrawShipSprite(screen.BossShip.Sprite, spriteBatch, Vector2.Zero, 0, 1f);
				}
				// The boss bar sits at the top edge when IsTaptitudeGold is true, otherwise 80
				// pixels lower.
				int yOffset = screen.IsTaptitudeGold ? 0 : 80;

				XNAEngine.PixelArt.ProgressBar.DrawMiniProgress(
					time.ElapsedGameTime,
					spriteBatch,
					new Vector2(-4, yOffset),
					484,
					0,
					Color.Gold,
					Color.Yellow,
					Color.PaleGoldenrod,
					1f,
					screen.BossShip.Health,
					currBossHealth,
					false);
			}
			if (screen.PlayerShip != null)
			{
				// Flicker alpha for an invincible player ship, swinging between 0.5 and 1.0 at 10
				// radians per second of game time.
				float alpha = 0.75f + (float)Math.Sin(time.TotalGameTime.TotalSeconds * 10f) / 4f;
				if (screen.PlayerShip.Alive)
				{
					DrawShipSprite(screen.PlayerShip.Sprite, spriteBatch, Vector2.Zero, 0, screen.PlayerShip.Invincible ? alpha : 1f);
				}

				// Draw player health
				alpha = 0.5f + (float)Math.Sin(time.TotalGameTime.TotalSeconds * 5f) / 2f;
				// alpha has just been recomputed to swing between 0 and 1 for the warning text;
				// the bar itself gets the real and eased shield values.
				XNAEngine.PixelArt.ProgressBar.DrawProgress(
					time.ElapsedGameTime,
					spriteBatch,
					new Vector2(-4, 764),
					484,
					0,
					Color.DarkRed,
					Color.LightGreen,
					Color.Green,
					screen.PlayerShip.Health,
					CurrentHealth);
				// SHIELDS LOW shows only while health is above zero and below a quarter, centred
				// on x 240 at the bar's middle.
				if (screen.PlayerShip.Health < 0.25f && screen.PlayerShip.Health > 0)
				{
					Vector2 warningMeasurement = screen.LargeFont.MeasureString("SHIELDS LOW");
					spriteBatch.DrawString(screen.LargeFont, "SHIELDS LOW", new Vector2(240 - warningMeasurement.X / 2, 764 + 20 - warningMeasurement.Y / 2), Color.Red * alpha);
				}
				// Colour index 0 means no power-up; power-up type n maps to n + 1, matching
				// consumeElement.
				int puInd = 0;
				if (screen.PlayerShip.PowerUp != null)
				{	
					puInd = ((int)screen.PlayerShip.PowerUp) + 1;
				}
				// Draw player energy
				XNAEngine.PixelArt.ProgressBar.DrawMiniProgress(
					time.ElapsedGameTime,
					spriteBatch,
					new Vector2(96f, 764 - 20),
					288,
					0,
					screen.PixelContent.DarkColors[puInd], 
					screen.PixelContent.MediumColors[puInd],
					screen.PixelContent.LightColors[puInd],
					1,
					screen.PlayerShip.Ammo,
					CurrentAmmo,
					true);
				// Unlike the shield warning, this one also shows at zero energy.
				if (screen.PlayerShip.Ammo < 0.25f)
				{
					Vector2 warningMeasurement = screen.LargeFont.MeasureString("ENERGY LOW");
					spriteBatch.DrawString(screen.LargeFont, "ENERGY LOW", new Vector2(240 - warningMeasurement.X / 2, 758 - warningMeasurement.Y / 2), Color.Red * alpha);
				}
			}
			// Draw Buttons top
			if (screen.PixelContent.ContentLoaded)
			{
				// The two bottom buttons get full grey bars as backgrounds and labels drawn at
				// 0.75 scale.
				float scale = 0.75f;
				XNAEngine.PixelArt.ProgressBar.DrawProgress(
					time.ElapsedGameTime,
					spriteBatch,
					new Vector2(-32, 728),
					128,
					0,
					Color.Gray,
					Color.Gray,
					Color.Gray,
					1f,
					1f);
				Vector2 titleMeasurement = screen.LargeFont.MeasureString("SHIPS") * scale;
				spriteBatch.DrawString(screen.LargeFont, "SHIPS", new Vector2(0, 764 - 16 - titleMeasurement.Y / 2),
					Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0.9f);

				// Left edge of the element column: 416 when shown and 504 when powerUpPercOff is
				// 1, an 88-pixel slide.
				int x = 416 + (int)(powerUpPercOff * 88);
				// Draw Buttons bottom
				XNAEngine.PixelArt.ProgressBar.DrawProgress(
					time.ElapsedGameTime,
					spriteBatch,
					new Vector2(384, 728),
					128,
					0,
					Color.Gray,
					Color.Gray,
					Color.Gray,
					1f,
					1f);
				titleMeasurement = screen.LargeFont.MeasureString("ENERGY") * scale;
				spriteBatch.DrawString(screen.LargeFont, "ENERGY", new Vector2(480 - titleMeasurement.X, 764 - 16 - titleMeasurement.Y / 2),
					Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0.9f);
					
				// Draw Main Buttons
				spriteBatch.Draw(screen.PixelContent.MenuButtonTexture, new Rectangle(x, 80, 88, 84),new Rectangle(0, 0, 88, 84), Color.White);
				// The column background is stacked from MenuButtonTexture slices: the top one
				// keeps the texture's first 4 rows, the rest start at row 4, and heights 84, six
				// of 80 and 84 carry it from y 80 to y 728, where the bottom buttons begin.
				spriteBatch.Draw(screen.PixelContent.MenuButtonTexture, new Rectangle(x, 164, 88, 80), new Rectangle(0, 4, 88, 80), Color.White);
				spriteBatch.Draw(screen.PixelContent.MenuButtonTexture, new Rectangle(x, 244, 88, 80), new Rectangle(0, 4, 88, 80), Color.White);
				spriteBatch.Draw(screen.PixelContent.MenuButtonTexture, new Rectangle(x, 324, 88, 80), new Rectangle(0, 4, 88, 80), Color.White);
				spriteBatch.Draw(screen.PixelContent.MenuButtonTexture, new Rectangle(x, 404, 88, 80), new Rectangle(0, 4, 88, 80), Color.White);
				spriteBatch.Draw(screen.PixelContent.MenuButtonTexture, new Rectangle(x, 484, 88, 80), new Rectangle(0, 4, 88, 80), Color.White);
				spriteBatch.Draw(screen.PixelContent.MenuButtonTexture, new Rectangle(x, 564, 88, 80), new Rectangle(0, 4, 88, 80), Color.White);
				spriteBatch.Draw(screen.PixelContent.MenuButtonTexture, new Rectangle(x, 644, 88, 84), new Rectangle(0, 4, 88, 84), Color.White);

				// Draw Element Buttons
				for (int i = 0; i < 8; i++)
				{
					// Icons with a zero count are tinted grey; counts above 99 display as "99+",
					// centred in the lower part of the icon.
					spriteBatch.Draw(screen.PixelContent.ElementalButtonTextures[i], new Vector2(x + 12, 92 + i * 80),
						NumElements[i] > 0 ? Color.White : new Color(96, 96, 96));
					String numberString = "99+";
					if (NumElements[i] <= 99)
					{
						numberString = "" + NumElements[i];
					}
					Vector2 numberMeasurement = screen.LargeFont.MeasureString(numberString);
					spriteBatch.DrawString(
						screen.LargeFont,
						numberString,
						new Vector2(x + 44 - numberMeasurement.X / 2, 92 + 48 - numberMeasurement.Y / 2 + i * 80),
						NumElements[i] > 0 ? screen.PixelContent.MediumColors[i + 1] : Color.Gray);
				}
			}
			// The batch is ended before base.Draw runs.
			spriteBatch.End();

			base.Draw(time);
		}
		/// <summary>
		/// Draws a sprite and, recursively, its FrameSprite children; a sprite with no texture is
		/// skipped with its whole subtree. Children are offset by the parent's position without
		/// rotating that offset, inherit its rotation, and have alpha scaled by the parent's colour
		/// alpha over 256, so an opaque parent (255) passes on about 0.996.
		/// </summary>
		private void DrawSprite(FrameSprite sprite, SpriteBatch spriteBatch, Vector2 position, float rotation, float alpha)
		{
			if (sprite.Frame.Texture != null)
			{
				spriteBatch.Draw(
					sprite.Frame.Texture,
					position + sprite.Position,
					sprite.Frame.SourceRect,
					sprite.Color * alpha,
					rotation + sprite.Rotation,
					sprite.Frame.CenterPoint,
					sprite.Scale,
					SpriteEffects.None,
					0.9f);

				foreach (Sprite child in sprite.Children)
				{
					if (child is FrameSprite)
					{
						DrawSprite(
							(FrameSprite)child,
							spriteBatch,
							position + sprite.Position,
							rotation + sprite.Rotation,
							alpha * sprite.Color.A / 256f);
					}
				}
			}
		}
		/// <summary>
		/// Same as DrawSprite except the root ignores the rotation argument, so only the ship's own
		/// rotation is used and handed to its children.
		/// </summary>
		private void DrawShipSprite(FrameSprite sprite, SpriteBatch spriteBatch, Vector2 position, float rotation, float alpha)
		{
			if (sprite.Frame.Texture != null)
			{
				spriteBatch.Draw(
					sprite.Frame.Texture,
					position + sprite.Position,
					sprite.Frame.SourceRect,
					sprite.Color * alpha,
					sprite.Rotation,
					sprite.Frame.CenterPoint,
					sprite.Scale,
					SpriteEffects.None,
					0.9f);
				foreach (Sprite child in sprite.Children)
				{
					if (child is FrameSprite)
					{
						DrawSprite(
							(FrameSprite)child,
							spriteBatch,
							position + sprite.Position,
							sprite.Rotation,
							alpha * sprite.Color.A / 256f);
					}
				}
			}
		}
	}
}
