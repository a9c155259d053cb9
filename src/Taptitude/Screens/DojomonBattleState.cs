/*
 * Tracks one combatant's live stats, initiative timer, timed effects and on-screen tile while a
 * DojomonBattleSystem runs the battle. Each frame, Update fills the initiative timer while the
 * system is in Waiting mode. Once the timer is full, Update queues this state in the system's
 * PendingTurns. The system then runs DoTurn, which applies timed effects first and then ends the
 * turn, plays the AI controller's chosen ability, or opens the player's menu. Health and AP
 * changes go through a clamped helper and raise PropertyChanged so listeners can refresh progress
 * displays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Util;
using Taptitude.Dojomon;

namespace Taptitude.Screens {
	public class DojomonBattleState : INotifyPropertyChanged {
		/// <summary>
		/// Seconds of initiative needed at zero speed; RequiredInitiativeTime shortens it as speed
		/// rises.
		/// </summary>
		const float c_baseInitiativeDuration = 3f;

		public DojomonBattleState (Dojomon.Dojomon dojomon, DojomonBattleSystem system) {
			BattleSystem = system;
			Sprite = Taptitude.Dojomon.Dojomon.CreateSprite (dojomon.DojomonType, dojomon.Elemental, system.Screen);
			Dojomon = dojomon;

			BaseStats = dojomon.Stats;
			BaseStatValues = BaseStats.GetComputedValues (dojomon.DojomonType);
			// BaseStatValues stays as the cap for health and AP and as the denominator of the
			// progress properties, while CurrentStatValues changes during battle.
			CurrentStatValues = BaseStats.GetComputedValues (dojomon.DojomonType);

			_layoutRootSprite = new Sprite ();
			var groupTexture = system.Screen.Content.Load<Texture2D> ("GroupItemBoth");
			var rect = new BoundingRect (Vector2.Zero, new Vector2 (128f, 96f));
			var padding = new Thickness (13f);
			// The tile hangs under a private root sprite, which ShowUI and HideUI attach to and
			// detach from the scene.
			Tile = new DojomonTile (BattleSystem.Screen.GameplayLayer, this, rect, groupTexture, padding, (BattleSystem.Screen.ScreenManager.Game as TaptitudeGame).ZoomUIFont);
			_layoutRootSprite.Children.Add (Tile.Sprite);
		}

		public bool IsAlive {
			// Health can reach zero through AddHealth, but AddStatValue can push it below zero;
			// both count as dead.
			get { return CurrentStatValues [DojomonStats.ValueType.Health] > 0; }
		}

		// Must be +- -- Should probably never exceed max things
		public void AddHealth (int hp) {
			AddProgressValue (DojomonStats.ValueType.Health, hp);
			NotifyPropertyChanged ("HealthProgress");
		}

		public void AddAP (int ap) {
			AddProgressValue (DojomonStats.ValueType.AP, ap);
			NotifyPropertyChanged ("APProgress");
		}

		/// <summary>
		/// Unlike AddHealth and AddAP, this applies no clamp and raises no notification.
		/// </summary>
		public void AddStatValue (DojomonStats.ValueType type, int value) {
			CurrentStatValues [type] += value;
		}

		void AddProgressValue (DojomonStats.ValueType type, int delta) {
			// Clamps the result to the range from 0 to the base value. With current 8 and base 10,
			// a delta of +5 gives min(13, 10) = 10, and a delta of -12 gives max(0, -4) = 0.
			CurrentStatValues [type] = Math.Max (0, Math.Min (CurrentStatValues [type] + delta, BaseStatValues [type]));
		}

		public class DurationEffect {
			public DojomonEffect Effect;
			public DojomonBattleState Target;
			public int RemainingDuration;
			public bool CanStack;
		}

		public List<DurationEffect> DurationEffects = new List<DurationEffect>();

		public void AddDurationEffect (DojomonEffect effect, DojomonBattleState target, bool canStack) {
			// A match needs the same effect and the same target. Whether the old entry is
			// refreshed or a new one is added depends on the existing entry's CanStack flag, not
			// on the canStack argument.
			var ex = DurationEffects.Where (d => d.Effect == effect && d.Target == target).FirstOrDefault ();
			if (ex != null && !ex.CanStack) {
				// We already have a non-stackable effect with same values, just refresh it
				ex.RemainingDuration = effect.Duration;
			} else {
				DurationEffects.Add (new DurationEffect { Effect = effect, Target = target, RemainingDuration = effect.Duration, CanStack = canStack });
			}
		}

		#region Notification
		public event PropertyChangedEventHandler PropertyChanged;
		void NotifyPropertyChanged(String info) {
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (info));
			}
		}
		#endregion

		#region UI
		Sprite _layoutRootSprite;

		public void ShowStatus (string text, Color color) {
			var duration = 1.5;
			var start = new Vector2 (0, 0);
			var end = new Vector2 (0, -32);
			// The text starts fully transparent and is parented to the combatant's own sprite, so
			// it moves with it.
			var spr = new TextSprite (BattleSystem.Screen.Content.Load<SpriteFont> ("Fonts\\nes_large")) { Text = text, Color = color * 0, Position = start };
			Sprite.Children.Add (spr);

			var anim = new FloatFromToAnimation (BattleSystem.Screen.ClockManager) {
				From = 0.0f,
				To = 1.0f,
				Duration = duration,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = v => {
					// Opacity reaches full at v = 0.5, while the position moves linearly with v up
					// to 32 pixels above the start.
					spr.Color = color * Math.Min (1f, v * 2f);
					spr.Position = v * end;
				},
			};
			anim.Start ();
			// Removes the text from whatever parent holds it when the animation completes.
			anim.Complete += (s, e) => spr.Parent.Children.Remove (spr);
		}

		public void ShowUI () {
			if (_layoutRootSprite.Parent == null) {
				// The Parent check keeps repeated calls from adding the root twice; the tile sits
				// 64 left and 32 below the desired position.
				_layoutRootSprite.Position = BattleSystem.GetDesiredPosition (BattlePosition, false) + new Vector2 (-64, 32);
				Sprite.Parent.Children.Add (_layoutRootSprite);
			}
		}

		public void HideUI () {
			if (_layoutRootSprite.Parent != null) {
				Sprite.Parent.Children.Remove (_layoutRootSprite);
			}
		}

		public void Update (GameEngineTime time) {
			if (BattleSystem.Mode == DojomonBattleSystem.BattleSystemMode.Waiting) { // Do we allow initiative changes while members are choosing?  Would be fun...
				_elapsedInitiativeTime += (float)time.ElapsedGameTime.TotalSeconds;
				// Capping the timer keeps InitiativeProgress at 1. The Contains check stops the
				// combatant being queued again on every later frame while it waits.
				if (_elapsedInitiativeTime >= RequiredInitiativeTime) {
					_elapsedInitiativeTime = RequiredInitiativeTime;
					if (!BattleSystem.PendingTurns.Contains (this)) {
						BattleSystem.PendingTurns.Add (this);
					}
				} else {
					NotifyPropertyChanged ("InitiativeProgress");
				}
			}

			UpdateLayout (time);
		}

		public IEnumerable<IOperation> DoTurn () {
			// Resetting here lets the next Waiting period refill from zero; OnEndTurn then
			// notifies listeners of the change.
			_elapsedInitiativeTime = 0f;

			// Recover/Harm from durations
			yield return BasicOps.SubSequence (DoDurationEffects ());

			if (IsAlive) {
				// Duration effects may have finished off a team, so the turn ends here without
				// acting.
				if (BattleSystem.IsTeamDead (BattleSystem.Allies) || BattleSystem.IsTeamDead (BattleSystem.Enemies)) {
					BattleSystem.EndTurn (this);
					// Battle's over, don't care about critical persons anymore
				} else if (AIController != null) {
					// AI turn
					AIResponse response = AIController.GetAction (this);
					yield return BasicOps.SubSequence (BattleSystem.DoAbilityAndEndTurn (response.Ability, this, response.Targets));
				} else {
					// Player turn
					BattleSystem.Screen.UpgradeHud.IsInventoryEnabled = false;
					// The turn is not ended here; the inventory is disabled while the battle menu
					// is open.
					BattleSystem.Screen.ShowBattleStateMenu (this);
				}
			} else {
				BattleSystem.EndTurn (this);
			}
		}

		public void OnEndTurn () {
			// Restart buffer progress
			NotifyPropertyChanged ("InitiativeProgress");
		}

		public void DoDeath () {
			HideUI ();
			var anim = new FloatFromToAnimation (BattleSystem.Screen.ClockManager) {
				From = 1,
				To = 0,
				Duration = 1,
				ProgressTransform = ProgressTransforms.Elastic (2, 1),
				Apply = v => Sprite.Color = Color.White * v,
			};
			anim.Start ();

			// Dropping the combatant from the queue stops a dead combatant from taking a turn it
			// had already earned.
			if (BattleSystem.PendingTurns.Contains (this)) {
				BattleSystem.PendingTurns.Remove (this);
			}
		}

		IEnumerable<IOperation> DoDurationEffects () {
			// Iterate backwards since expired effects are removed while looping
			for (int i = DurationEffects.Count - 1; i >= 0; i--) {
				var effect = DurationEffects [i];

				// Stackable effects fire every turn while they last; non-stackable ones fire only
				// once, when they expire.
				if (effect.Target.IsAlive && effect.CanStack) {
					BattleSystem.ExecuteEffect (effect.Effect, this, effect.Target, true, false, false);
					yield return BasicOps.Wait (1.25f);
				}

				effect.RemainingDuration--;

				// For example, a duration-3 stackable effect fires on three turns and is removed
				// after the third. A non-stackable one counts 3, 2, 1, 0 and fires once on the
				// third turn. Effects whose target has died still count down and are removed.
				if (effect.RemainingDuration <= 0) {
					if (effect.Target.IsAlive && !effect.CanStack) {
						BattleSystem.ExecuteEffect (effect.Effect, this, effect.Target, true, true, false);
						yield return BasicOps.Wait (1.25f);
					}
					DurationEffects.Remove (effect);
				}
			}
		}

		void UpdateLayout (GameEngineTime time) {
			DojomonTile elm = Tile;
			var size = new Vector2 (elm.Width, elm.Height);
			// Measures and arranges the tile at its own size on every frame.
			elm.Measure (size);
			elm.Arrange (new BoundingRect (Vector2.Zero, size));
		}
		#endregion

		float _elapsedInitiativeTime = 0f;

		float RequiredInitiativeTime {
			// Negative speed counts as 0. Speed 0 gives 3 s, speed 4 gives 3 - 1.5 = 1.5 s, and
			// speed 6 gives 0.75 s, which is floored to 1 s.
			get { return Math.Max (1f, c_baseInitiativeDuration - c_baseInitiativeDuration * (Math.Max (0, CurrentStatValues [DojomonStats.ValueType.Speed]) / 8f)); }
		}

		public float HealthProgress {
			get { return (float)CurrentStatValues [DojomonStats.ValueType.Health] / (float)BaseStatValues [DojomonStats.ValueType.Health]; }
		}

		public float APProgress {
			get { return (float)CurrentStatValues [DojomonStats.ValueType.AP] / (float)BaseStatValues [DojomonStats.ValueType.AP]; }
		}

		public float InitiativeProgress {
			// Stays between 0 and 1 because Update caps the elapsed time at the required time.
			get { return _elapsedInitiativeTime / RequiredInitiativeTime; }
		}

		/// <summary>
		/// When this is null, DoTurn treats the combatant as player-controlled and shows the menu.
		/// </summary>
		public DojomonAIController AIController { get; set; }

		public DojomonTile Tile { get; private set; }
		public Sprite Sprite { get; private set; }
		public BattlePosition BattlePosition { get; set; }
		public Dojomon.Dojomon Dojomon { get; private set; }
		public DojomonStats BaseStats { get; private set; }
		public Dictionary<DojomonStats.ValueType, int> BaseStatValues { get; private set; }
		public Dictionary<DojomonStats.ValueType, int> CurrentStatValues { get; private set; }
		public DojomonBattleSystem BattleSystem { get; private set; }
	}
}
