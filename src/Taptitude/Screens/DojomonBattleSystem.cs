/*
 * Runs a turn-based battle between an ally squad and an enemy squad on a DojomonScreen, and drives
 * all of its visuals as IOperation sequences. The constructor wraps each squad member in a
 * DojomonBattleState, and only enemies get an AI controller. BeginBattle slides the squads in,
 * then loops: it waits until PendingTurns has an entry, runs a random pending state's DoTurn, and
 * waits for Mode to return to Waiting, until one side has no living member. Nothing in this class
 * adds to PendingTurns, while EndTurn, reached through DoAbilityAndEndTurn, removes entries.
 * Abilities are resolved per target with hit and crit rolls, and ExecuteEffect applies stat,
 * defense and elemental scaling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Taptitude.Descriptors;
using Taptitude.Dojomon;
using Taptitude.Sprites;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Screens
{
	public class DojomonBattleSystem
	{
		/// <summary>
		/// Shared banner that shows the name of each ability used. It is created once and added to
		/// the gameplay root in the constructor.
		/// </summary>
		private NotificationSprite _notification;

		public DojomonBattleSystem(DojomonScreen screen, IEnumerable<Dojomon.Dojomon> allySquad, IEnumerable<Dojomon.Dojomon> enemySquad)
		{
			this.Screen = screen;
			this.Time = TimeSpan.Zero;
			_notification = new NotificationSprite(Screen.Content) {
				Color = Theme.CircleColor,
				StrokeColor = Color.White,
				Position = new Vector2 (480f, 120f)
			};
			Screen.GameplayLayer.SpriteManager.Root.Children.Add(_notification);
			this.Allies.Clear();
			foreach (var p in allySquad) {
				this.Allies.Add(new DojomonBattleState(p, this));
			}
			this.Enemies.Clear();
			foreach (var p in enemySquad) {
				// Enemies get an AI controller built from their Dojomon type. Allies get none.
				this.Enemies.Add(new DojomonBattleState(p, this) {
					AIController = new DojomonAIController(p.DojomonType)
				});
			}
			PendingTurns = new List<DojomonBattleState>();
		}

		/// <summary>
		/// Waiting lets BeginBattle go on to the next turn. DoNextTurn sets Choosing. Entry
		/// animations and ability resolution set Animating. EndTurn sets Waiting again.
		/// </summary>
		public enum BattleSystemMode
		{
			Waiting,
			Choosing,
			Animating
		}

		public DojomonScreen Screen { get; private set; }
		public BattleSystemMode Mode { get; private set; }
		public TimeSpan Time { get; private set; }

		/// <summary>
		/// Sides are told apart by reference membership in Allies. Any state that is not in Allies
		/// is treated as the enemy side by GetTargetOptions and DoAbilityAndEndTurn.
		/// </summary>
		public List<DojomonBattleState> Allies = new List<DojomonBattleState>();
		public List<DojomonBattleState> Enemies = new List<DojomonBattleState>();
		public List<DojomonBattleState> PendingTurns { get; private set; }

		/// <summary>
		/// Builds a new list, so callers may change it. Enemy and AllEnemy targets come from the
		/// caster's opposing side, and Ally and AllAlly targets from its own side. Any other target
		/// type gives an empty list, and dead states are removed. Example: an ally casting an Enemy
		/// ability against three enemies, one of them dead, gets two options.
		/// </summary>
		public List<DojomonBattleState> GetTargetOptions(DojomonAbility ability, DojomonBattleState caster)
		{
			List<DojomonBattleState> options = new List<DojomonBattleState>();
			switch (ability.Target) {
				case DojomonAbility.TargetType.Self: {
					options.Add(caster);
					break;
				}
				case DojomonAbility.TargetType.Enemy:
				case DojomonAbility.TargetType.AllEnemy: {
					if (this.Allies.Contains(caster)) {
						options.AddRange(this.Enemies);
					} else {
						options.AddRange(this.Allies);
					}
					break;
				}
				case DojomonAbility.TargetType.Ally:
				case DojomonAbility.TargetType.AllAlly: {
					if (this.Allies.Contains(caster)) {
						options.AddRange(this.Allies);
					} else {
						options.AddRange(this.Enemies);
					}
					break;
				}
			}
			// Walks backwards so that RemoveAt never shifts an entry that has not been checked
			// yet.
			for (int i = options.Count-1; i >= 0; --i) {
				if (!options[i].IsAlive) {
					options.RemoveAt(i);
				}
			}
			return options;
		}

		/// <summary>
		/// Time is the total game time since construction. Every state in both squads is updated
		/// each call.
		/// </summary>
		public void Update(GameEngineTime time)
		{
			this.Time += time.ElapsedGameTime;

			for (int i = 0; i < this.Allies.Count; ++i) {
				this.Allies[i].Update(time);
			}
			for (int i = 0; i < this.Enemies.Count; ++i) {
				this.Enemies[i].Update(time);
			}
		}

		/// <summary>
		/// Enables the inventory and plays the squad entry animation. Tile UI is shown only after
		/// the squads are in place.
		/// </summary>
		public IEnumerable<IOperation> BeginBattle()
		{
			Screen.UpgradeHud.IsInventoryEnabled= true;
			Mode = BattleSystemMode.Animating;
			yield return BasicOps.SubSequence(AnimateSquadsIn());
			ShowTileUI();
			Mode = BattleSystemMode.Waiting;
			// Enemies are checked first, so if both sides are wiped out in the same turn, the
			// battle counts as won.
			bool fWon = false, fLost = false;
			do {
				// The outer loop sleeps until a turn is queued, and the inner loop drains the
				// queue. Each turn is followed by a check for a finished battle.
				yield return BasicOps.WaitUntil(t => PendingTurns.Count > 0);
				while (PendingTurns.Count > 0) {
					yield return DoNextTurn();
					// DoNextTurn leaves Mode as Choosing. This wait holds until EndTurn puts it
					// back to Waiting.
					yield return BasicOps.WaitUntil(t => Mode == BattleSystemMode.Waiting);
					if (this.IsTeamDead(this.Enemies)) {
						fWon = true;
						break;
					} else if (this.IsTeamDead(this.Allies)) {
						fLost = true;
						break;
					}
				}
			} while (!fWon && !fLost);
			// HideTileUI runs before the screen is told the result.
			HideTileUI();
			Screen.OnBattleComplete(fWon);
		}

		/// <summary>
		/// An empty team counts as dead, because fDead starts true.
		/// </summary>
		public bool IsTeamDead(List<DojomonBattleState> team)
		{
			bool fDead = true;
			foreach (DojomonBattleState player in team) {
				if (player.IsAlive) {
					fDead = false;
					break;
				}
			}
			return fDead;
		}

		private IOperation DoNextTurn()
		{
			Mode = BattleSystemMode.Choosing;
			// Picks a pending state at random instead of taking them in list order.
			DojomonBattleState state = PendingTurns[MathUtil.RandomInt(0, PendingTurns.Count)];
			return BasicOps.SubSequence(state.DoTurn());
		}

		/// <summary>
		/// Remove drops only the first occurrence of the state. Setting Waiting releases the wait
		/// in BeginBattle.
		/// </summary>
		public void EndTurn(DojomonBattleState state)
		{
			Screen.UpgradeHud.IsInventoryEnabled = true;
			state.OnEndTurn();
			this.PendingTurns.Remove(state);
			Mode = BattleSystemMode.Waiting;
		}

		/// <summary>
		/// The caster steps toward the middle, the ability resolves, and the caster steps back
		/// before EndTurn. A null ability only plays the two steps and so just passes the turn.
		/// </summary>
		public IEnumerable<IOperation> DoAbilityAndEndTurn(DojomonAbility ability, DojomonBattleState caster, List<DojomonBattleState> targets)
		{
			Screen.UpgradeHud.IsInventoryEnabled = true;
			Mode = BattleSystemMode.Animating;
			yield return DoStep(caster, true);
			// Do the ability, if not null
			if (ability != null) {
				_notification.SetText(ability.Name, 1f, Screen.ClockManager);
				// The ability's AP cost is taken from the caster before any hit roll, so it is
				// spent even on a miss.
				caster.AddAP(-ability.AP);

				bool fIntercepted = false, fCountered = false;
				// Only single-target Enemy abilities can be redirected, and targets[0] is
				// overwritten in the caller's list. Living members of the target's side are
				// scanned for a duration effect aimed at targets[0]. After a redirect, later
				// effects are compared against the new target.
				if (ability.Target == DojomonAbility.TargetType.Enemy && targets.Count > 0) {
					List<DojomonBattleState> list = (this.Allies.Contains(targets[0])) ? this.Allies : this.Enemies;
					foreach (DojomonBattleState ally in list) {
						if (!ally.IsAlive) {
							continue;
						}
						foreach (DojomonBattleState.DurationEffect effect in ally.DurationEffects) {
							if (effect.Target != targets[0]) {
								continue;
							}

							if (effect.Effect.Qualifier == DojomonEffect.EffectQualifier.Intercept) {
								if (!fIntercepted) {
									fIntercepted = true;
									targets[0] = ally;
								}
							} else if (effect.Effect.Qualifier == DojomonEffect.EffectQualifier.Counter) {
								if (!fCountered) {
									fIntercepted = true;
									fCountered = true;
									targets[0] = ally;
								}
							}
						}
					}
				}

				// The redirected defender steps forward before the ability animates against it.
				if (fIntercepted) {
					targets[0].ShowStatus("Intercept", Color.Turquoise);
					yield return DoStep(targets[0], true);
				}
				yield return BasicOps.SubSequence(ExecuteAbilityAnimations(ability, caster, targets));
				yield return BasicOps.Parallel(ProcessAbilityEffects(ability, caster, targets));

				// Counter, if necessary
				if (fCountered) {
					// The counter is always the defender's ability with ID "punch", aimed only at
					// the original caster. If no such ability exists, there is no counter, but the
					// defender still steps out and back.
					DojomonAbility counter = targets[0].Dojomon.DojomonManager.Abilities.Where(a => a.ID == "punch").FirstOrDefault();
					if (counter != null) {
						targets[0].ShowStatus("Counter", Color.Turquoise);
						List<DojomonBattleState> targetStates = new List<DojomonBattleState>();
						targetStates.Add(caster);
						yield return BasicOps.SubSequence(ExecuteAbilityAnimations(counter, targets[0], targetStates));
						yield return BasicOps.Parallel(ProcessAbilityEffects(counter, targets[0], targetStates));
					}
				}

				if (fIntercepted) {
					yield return DoStep(targets[0], false);
				}
			}

			yield return DoStep(caster, false);

			EndTurn(caster);
		}

		/// <summary>
		/// A negative hitMod always hits. Otherwise the chance is hitMod × 0.9 + (accuracy −
		/// evasion) / 8, with each stat clamped to at least 0 first. Example: hitMod 1, accuracy 4,
		/// evasion 2 gives 0.9 + 0.25 = 1.15, which any roll in 0..1 beats.
		/// </summary>
		private bool DetermineHit(float hitMod, DojomonBattleState caster, DojomonBattleState target)
		{
			if (hitMod < 0f) {
				return true;
			}
			float chanceToHit;
			float accuracy = Math.Max(0, caster.CurrentStatValues[DojomonStats.ValueType.Accuracy]) - Math.Max(0, target.CurrentStatValues[DojomonStats.ValueType.Evasion]);
			accuracy /= 8f;
			float baseChanceToHit = 0.9f;

			chanceToHit = hitMod * baseChanceToHit + accuracy;
			return MathUtil.RandomFloat(0f, 1f) < chanceToHit;
		}

		/// <summary>
		/// Crit chance is critMod × 0.2. For example, critMod 1 gives 0.2, and critMod 5 or more
		/// always crits.
		/// </summary>
		private bool DetermineCrit(float critMod, DojomonBattleState caster, DojomonBattleState target)
		{
			float baseChanceToCrit = 0.2f;
			return MathUtil.RandomFloat(0f, 1f) < critMod * baseChanceToCrit;
		}

		/// <summary>
		/// Fire beats Nature, Nature beats Water and Water beats Fire. The winning element scales
		/// by 1.25, the losing element by 0.75, and everything else by 1. Example: Water against
		/// Fire gives 1.25, and Fire against Water gives 0.75.
		/// </summary>
		public float GetElementalModifier(DojomonBattleState caster, DojomonBattleState target)
		{
			float neutral = 1f;
			float characteristic = 0.75f;
			float elemental = 1.25f;

			switch (caster.Dojomon.Elemental) {
				case DojomonElemental.Fire:
				{
					if (target.Dojomon.Elemental == DojomonElemental.Water) {
						return characteristic;
					} else if (target.Dojomon.Elemental == DojomonElemental.Nature) {
						return elemental;
					} else {
						return neutral;
					}
				}
				case DojomonElemental.Nature:
				{
					if (target.Dojomon.Elemental == DojomonElemental.Fire) {
						return characteristic;
					} else if (target.Dojomon.Elemental == DojomonElemental.Water) {
						return elemental;
					} else {
						return neutral;
					}
				}
				case DojomonElemental.Water:
				{
					if (target.Dojomon.Elemental == DojomonElemental.Nature) {
						return characteristic;
					} else if (target.Dojomon.Elemental == DojomonElemental.Fire) {
						return elemental;
					} else {
						return neutral;
					}
				}
			}
			return neutral;
		}

		/// <summary>
		/// Yields one sub-sequence per target, so that the caller's BasicOps.Parallel can resolve
		/// all targets together.
		/// </summary>
		private IEnumerable<IOperation> ProcessAbilityEffects(DojomonAbility ability, DojomonBattleState caster, List<DojomonBattleState> targets)
		{
			foreach (DojomonBattleState target in targets) {
				yield return BasicOps.SubSequence(AttemptAbilityAction(ability, caster, target));
			}
		}

		/// <summary>
		/// Each target gets its own hit roll and crit roll. On a crit, "Critical" is shown with a 1
		/// s pause. Every effect then applies with a 1.25 s pause after it.
		/// </summary>
		private IEnumerable<IOperation> AttemptAbilityAction(DojomonAbility ability, DojomonBattleState caster, DojomonBattleState target)
		{
			bool fHit = this.DetermineHit(ability.HitMod, caster, target);
			if (fHit) {
				bool fCrit = this.DetermineCrit(ability.CritMod, caster, target);
				if (fCrit) {
					target.ShowStatus("Critical", Color.Pink);
					yield return BasicOps.Wait(1f);
				}

				foreach (DojomonEffect effect in ability.Effects) {
					// The crit bonus applies only to instant effects, those with Duration below 1,
					// and never to lasting ones.
					ExecuteEffect(effect, caster, target, false, false, (fCrit && effect.Duration < 1));
					yield return BasicOps.Wait(1.25f);
				}
			} else {
				target.ShowStatus("Miss", Color.White);
				yield return BasicOps.Wait(1.25f);
			}
		}

		/// <summary>
		/// Magnitude is Value × m × crit (1.5 or 1) × elemental modifier. Here m is the caster stat
		/// named by Modifier, clamped at 0, or 1 when it is None. Example: Value 10, Strength 3,
		/// crit, Fire against Nature gives 10 × 3 × 1.5 × 1.25 = 56.25. As a health Decrease
		/// against defense 5, that becomes −11.25, and AddHealth receives −11.
		/// </summary>
		public void ExecuteEffect(DojomonEffect effect, DojomonBattleState caster, DojomonBattleState target, bool isRepeat, bool isUndo, bool crit)
		{
			float m = (effect.Modifier == DojomonStats.ValueType.None) ? 1f : Math.Max(0, caster.CurrentStatValues[effect.Modifier]);
			float c = (crit) ? 1.5f : 1f;
			float rawValue = effect.Value * m * c * GetElementalModifier(caster, target);
			float targetDef = target.CurrentStatValues[DojomonStats.ValueType.Defense];
			// Zero or negative defense is treated as 0.5, which doubles damage divided by it.
			if (targetDef <= 0) { targetDef = 0.5f;}

			if (effect.Qualifier == DojomonEffect.EffectQualifier.Decrease) {
				rawValue = -rawValue;
				if (effect.Effect == DojomonEffect.EffectType.Health) {
					rawValue /= targetDef;
				}
				// A decrease is at least one point even when m is 0. Any other qualifier is at
				// least +1.
				rawValue = Math.Min(-1f, rawValue);
			} else {
				rawValue = Math.Max(1f, rawValue);
			}

			// isUndo flips the sign so that an effect can be reversed.
			if (isUndo) {
				rawValue = -rawValue;
			}

			bool fDidSomething = false;
			string statString = effect.Effect.ToString();
			string statString2 = null;
			DojomonStats.ValueType statType = DojomonStats.ValueType.AP;
			// A dead target receives nothing, and no duration effect is recorded for it.
			if (target.IsAlive) {
				switch (effect.Effect) {
					case DojomonEffect.EffectType.AP:
					{
						// Drain moves no more AP than the target currently has, and the caster
						// gains exactly what the target loses.
						if (effect.Qualifier == DojomonEffect.EffectQualifier.Drain) {
							int curAP = target.CurrentStatValues[DojomonStats.ValueType.AP];
							int dif = Math.Min(curAP, (int)rawValue);
							target.AddAP(-dif);
							target.ShowStatus(LevelManager.CountConverter((float)(-dif)) + " AP", Color.Pink);
							caster.AddAP(dif);
							caster.ShowStatus(LevelManager.CountConverter((float)dif) + " AP", Color.Turquoise);
						} else {
							target.AddAP((int)rawValue);
							target.ShowStatus(LevelManager.CountConverter(rawValue) + " AP", Color.Turquoise);
						}
						fDidSomething = true;
						break;
					}
					case DojomonEffect.EffectType.Health:
					{
						if (effect.Qualifier == DojomonEffect.EffectQualifier.Drain) {
							// Drain is not a Decrease, so the defense division for health drain
							// happens here instead. The amount is again capped at the target's
							// current health.
							rawValue /= targetDef;
							int curHealth = target.CurrentStatValues[DojomonStats.ValueType.Health];
							int dif = Math.Min(curHealth, (int)rawValue);
							target.AddHealth(-dif);
							target.ShowStatus(LevelManager.CountConverter((float)(-dif)), Color.Lerp(Color.Red, Color.Pink, 0.5f));
							caster.AddHealth(dif);
							caster.ShowStatus(LevelManager.CountConverter((float)dif), Color.LightGreen);
						} else {
							// The int cast truncates toward zero, so 11.25 becomes 11 and −11.25
							// becomes −11.
							target.AddHealth((int)rawValue);
							target.ShowStatus(LevelManager.CountConverter(rawValue), (rawValue > 0) ? Color.LightGreen : Color.Lerp(Color.Red, Color.Pink, 0.5f));
						}
						fDidSomething = true;
						break;
					}
					// statString2 is only the display label. The stat changed is found by parsing
					// the EffectType name into DojomonStats.ValueType, ignoring case. Enum.Parse
					// throws if no member has that name.
					case DojomonEffect.EffectType.Speed:		statString2 = "SPEED"; break;
					case DojomonEffect.EffectType.Defense:		statString2 = "DEF"; break;
					case DojomonEffect.EffectType.Evasion:		statString2 = "EVADE"; break;
					case DojomonEffect.EffectType.Accuracy:		statString2 = "ACC"; break;
					case DojomonEffect.EffectType.Strength:		statString2 = "STR"; break;
					case DojomonEffect.EffectType.Magic:		statString2 = "MAG"; break;
					default:									break;
				}

				if (statString2 != null) {
					statType = (DojomonStats.ValueType)Enum.Parse(typeof(DojomonStats.ValueType), statString, true);
					target.AddStatValue(statType, (int)rawValue);
					target.ShowStatus(LevelManager.CountConverter(rawValue) + " " + statString2, (rawValue > 0) ? Color.Gold : Color.Purple);
				}

				// Lasting effects are registered on the caster only on first application, never on
				// a repeat. fDidSomething is passed with them and is set only for AP and Health. A
				// target that died from this effect gets DoDeath instead.
				if (target.IsAlive) {
					if (!isRepeat && effect.Duration > 0) {
						caster.AddDurationEffect(effect, target, fDidSomething);
					}
				} else {
					target.DoDeath();
				}
			}
		}

		/// <summary>
		/// Animations play in the ability's listed order, each finishing before the next. The
		/// target variants run across all targets in parallel. Unlisted animation types play
		/// nothing.
		/// </summary>
		private IEnumerable<IOperation> ExecuteAbilityAnimations(DojomonAbility ability, DojomonBattleState caster, List<DojomonBattleState> targets)
		{
			foreach (DojomonAbility.AnimationType animation in ability.Animations)
			{
				switch (animation)
				{
					// SimpleAttack shakes the caster with repeat count 3. TargetSimpleDamage
					// shakes the targets with repeat count 0.
					case DojomonAbility.AnimationType.SimpleAttack:		{ yield return DoShake(caster, 0.05f, 3); break; }
					case DojomonAbility.AnimationType.TargetSimpleDamage:{ yield return BasicOps.Parallel(DoShakes(targets, 0.05f, 0)); break; }
					case DojomonAbility.AnimationType.ChargeUp:			{ yield return DoCharge(caster, Color.White, Color.Yellow, true); break; }
					case DojomonAbility.AnimationType.TargetChargeUp:	{ yield return BasicOps.Parallel(DoCharges(targets, Color.White, Color.Yellow, true)); break; }
					case DojomonAbility.AnimationType.Heal:				{ yield return DoCharge(caster, Color.White, Color.Green, true); break; }
					case DojomonAbility.AnimationType.TargetHeal:		{ yield return BasicOps.Parallel(DoCharges(targets, Color.White, Color.Green, true)); break; }
					case DojomonAbility.AnimationType.TargetChargeDown:	{ yield return BasicOps.Parallel(DoCharges(targets, Color.White, Color.Red, false)); break; }
					case DojomonAbility.AnimationType.CasterProjectileSmall:{ yield return BasicOps.Parallel(DoProjectiles(caster, targets, Color.Red, Color.White, 1f, true)); break; }
					// With fromCaster false, the projectile travels from the target back to the
					// caster.
					case DojomonAbility.AnimationType.TargetProjectileSmall:{ yield return BasicOps.Parallel(DoProjectiles(caster, targets, Color.Green, Color.White, 1f, false)); break; }
					case DojomonAbility.AnimationType.CasterProjectileLarge:{ yield return BasicOps.Parallel(DoProjectiles(caster, targets, Color.Red, Color.White, 1.5f, true)); break; }
				}
			}
		}

		/// <summary>
		/// Slides the sprite over 0.5 s from wherever it is to its slot, in the cast position or at
		/// home.
		/// </summary>
		private IOperation DoStep(DojomonBattleState target, bool fCasting)
		{
			Vector2FromToAnimation translateAnim = new Vector2FromToAnimation(Screen.ClockManager);
			translateAnim.From = target.Sprite.Position;
			translateAnim.To = this.GetDesiredPosition(target.BattlePosition, fCasting);
			translateAnim.Duration = 0.5;
			translateAnim.ProgressTransform = ProgressTransforms.Snake;
			translateAnim.Apply = (v => {
				target.Sprite.Position = v;});
			return BasicOps.RunClock(translateAnim);
		}

		/// <summary>
		/// Left-column sprites nudge 7 px left and right-column sprites 7 px right. AutoReverse
		/// brings each one back to the start.
		/// </summary>
		private IOperation DoShake(DojomonBattleState target, float duration, int repeatCount)
		{
			bool fLeft = (target.BattlePosition == BattlePosition.BottomLeft || target.BattlePosition == BattlePosition.MidLeft || target.BattlePosition == BattlePosition.TopLeft);
			Vector2FromToAnimation shakeAnim = new Vector2FromToAnimation(Screen.ClockManager);
			shakeAnim.From = target.Sprite.Position;
			shakeAnim.To = target.Sprite.Position + new Vector2((fLeft) ? -7 : 7, 0);
			shakeAnim.Duration = duration;
			shakeAnim.RepeatCount = repeatCount;
			shakeAnim.AutoReverse = true;
			shakeAnim.Apply = (v => {
				target.Sprite.Position = v;});
			return BasicOps.RunClock(shakeAnim);
		}

		/// <summary>
		/// Spawns 25 bubbles as children of the target sprite, at random X across its width and at
		/// its bottom edge. Each rises 128 px, or falls when up is false, while fading in, and is
		/// removed when done. Start times are staggered by 0.05 s, so the last one begins 1.2 s in.
		/// </summary>
		private IOperation DoCharge(DojomonBattleState target, Color color, Color strokeColor, bool up)
		{
			int numBubbles = 25, numFinished = 0;
			BoundingRect frame = target.Sprite.BoundingRectangle(1.0f);
			for (int i = 0; i < numBubbles; ++i) {
				Vector2 origPos, desiredPos;
				origPos = new Vector2(MathUtil.RandomFloat(-frame.Width / 2, frame.Width / 2),  frame.Bottom);
				desiredPos = origPos - new Vector2(0f, 128f);
				if (!up) {
					Vector2 tmp = origPos;
					origPos = desiredPos;
					desiredPos = tmp;
				}
				TaptitudeCircleSprite circle = new TaptitudeCircleSprite(Screen.Content) {
					Radius = MathUtil.RandomFloat(4f, 8f),
					Color = color * 0f,
					StrokeColor = strokeColor * 0f,
					StrokeThickness = 2f,
					Position = origPos
				};
				target.Sprite.Children.Add(circle);
				var t = new FloatFromToAnimation(Screen.ClockManager);
				t.From = 0f;
				t.To = 1f;
				t.Duration = MathUtil.RandomFloat(0.35f, 0.85f);
				t.ProgressTransform = ProgressTransforms.Accelerate(2f);
				t.Apply = (v => {
					circle.Position = Vector2.Lerp(origPos, desiredPos, v);
					circle.Color = color * v;
					circle.StrokeColor = strokeColor * v;
				});
				t.BeginOffset = i * 0.05f;
				t.Complete += (s, e) => {
					target.Sprite.Children.Remove(circle);
					numFinished++;
				};
				t.Start();
			}
			// numFinished is captured by every Complete handler. The wait ends once all 25 have
			// finished.
			return BasicOps.WaitUntil(t => {
				return (numFinished == numBubbles);});
		}

		/// <summary>
		/// A single circle is added to the gameplay root and flies between the two sprites'
		/// positions. On completion it calls Explode with randomized arguments, the last scaled by
		/// sizeMultiplier.
		/// </summary>
		private IOperation DoProjectile(DojomonBattleState caster, DojomonBattleState target, Color color, Color strokeColor, float sizeMultiplier, bool fromCaster)
		{
			int numAnimations = 1, numFinished = 0;
			Vector2 origPos, desiredPos;
			origPos = caster.Sprite.Position;
			desiredPos = target.Sprite.Position;
			if (!fromCaster) {
				Vector2 tmp = origPos;
				origPos = desiredPos;
				desiredPos = tmp;
			}
			TaptitudeCircleSprite circle = new TaptitudeCircleSprite(Screen.Content) {
				Radius = 10f * sizeMultiplier,
				Color = color * 0f,
				StrokeColor = strokeColor * 0f,
				StrokeThickness = 2f,
				Position = origPos
			};
			this.Screen.GameplayLayer.SpriteManager.Root.Children.Add(circle);
			var t = new FloatFromToAnimation(Screen.ClockManager);
			t.From = 0f;
			t.To = 1f;
			t.Duration = MathUtil.RandomFloat(0.35f, 0.85f);
			t.ProgressTransform = ProgressTransforms.Accelerate(2f);
			t.Apply = (v => {
				circle.Position = Vector2.Lerp(origPos, desiredPos, v);
				circle.Color = color * v;
				circle.StrokeColor = strokeColor * v;
			});
			t.Complete += (s, e) => {
				circle.Explode(Screen.ClockManager, MathUtil.RandomInt(8, 12), MathUtil.RandomFloat(0.5f, 0.75f),
				                   MathUtil.RandomFloat(48f, 64f) * sizeMultiplier );
				numFinished++;
			};
				t.Start();
			return BasicOps.WaitUntil(time => {
				return (numFinished == numAnimations);});
		}

		/// <summary>
		/// The DoCharges, DoShakes and DoProjectiles helpers each yield one operation per target
		/// for BasicOps.Parallel.
		/// </summary>
		private IEnumerable<IOperation> DoCharges(IEnumerable<DojomonBattleState> targets, Color color, Color strokeColor, bool up)
		{
			foreach (var target in targets) {
				yield return DoCharge(target, color, strokeColor, up);
			}
		}

		private IEnumerable<IOperation> DoShakes(IEnumerable<DojomonBattleState> targets, float duration, int repeatCount)
		{
			foreach (var target in targets) {
				yield return DoShake(target, duration, repeatCount);
			}
		}

		private IEnumerable<IOperation> DoProjectiles(DojomonBattleState caster, IEnumerable<DojomonBattleState> targets, Color color, Color strokeColor, float sizeMultiplier, bool fromCaster)
		{
			foreach (var target in targets) {
				yield return DoProjectile(caster, target, color, strokeColor, sizeMultiplier, fromCaster);
			}
		}

		private void ShowTileUI()
		{
			foreach (DojomonBattleState p in Allies) {
				p.ShowUI();
			}
			foreach (DojomonBattleState p in Enemies) {
				p.ShowUI();
			}
		}

		private void HideTileUI()
		{
			foreach (DojomonBattleState p in Allies) {
				p.HideUI();
			}
			foreach (DojomonBattleState p in Enemies) {
				p.HideUI();
			}
		}

		/// <summary>
		/// Allies take the right-hand slots by index (0 Top, 1 Mid, any other Bottom) and start 200
		/// px right of the slot. Enemies are flipped, take the left-hand slots, and start 200 px
		/// left. Each sprite slides in over 0.3 s, one after another.
		/// </summary>
		private IEnumerable<IOperation> AnimateSquadsIn()
		{
			float offset = 200f;
			Vector2 desiredPos;
			for (int i = 0; i < Allies.Count; ++i) {
				DojomonBattleState battleState = Allies[i];
				battleState.BattlePosition = (i == 0) ? BattlePosition.TopRight : ((i == 1) ? BattlePosition.MidRight : BattlePosition.BottomRight);
				Screen.GameplayLayer.SpriteManager.Root.Children.Add(battleState.Sprite);
				desiredPos = GetDesiredPosition(battleState.BattlePosition, false);
				battleState.Sprite.Position = new Vector2(desiredPos.X + offset, desiredPos.Y);
				var translateAnim = new Vector2FromToAnimation(Screen.ClockManager);
				translateAnim.From = battleState.Sprite.Position;
				translateAnim.To = desiredPos;
				translateAnim.Duration = 0.3f;
				translateAnim.ProgressTransform = ProgressTransforms.Snake;
				translateAnim.Apply = (v => {
					battleState.Sprite.Position = v;});
				yield return BasicOps.RunClock(translateAnim);
			}
			offset = -offset;
			for (int j = 0; j < Enemies.Count; ++j) {
				DojomonBattleState battleState = Enemies[j];
				battleState.BattlePosition = (j == 0) ? BattlePosition.TopLeft : ((j == 1) ? BattlePosition.MidLeft : BattlePosition.BottomLeft);
				Screen.GameplayLayer.SpriteManager.Root.Children.Add(battleState.Sprite);
				battleState.Sprite.FlipHorizontal = true;
				desiredPos = GetDesiredPosition(battleState.BattlePosition, false);
				battleState.Sprite.Position = new Vector2(desiredPos.X + offset, desiredPos.Y);
				var translateAnim = new Vector2FromToAnimation(Screen.ClockManager);
				translateAnim.From = battleState.Sprite.Position;
				translateAnim.To = desiredPos;
				translateAnim.Duration = 0.3f;
				translateAnim.ProgressTransform = ProgressTransforms.Snake;
				translateAnim.Apply = (v => {
					battleState.Sprite.Position = v;});
				yield return BasicOps.RunClock(translateAnim);
			}
		}

		/// <summary>
		/// The left column is at X 64 and the right column at 480 − 64 = 416. Casting adds 128,
		/// which moves the left column to 192 and the right column to 288, toward the centre. Rows
		/// sit at Y 240, 432 and 624. An unlisted position returns Vector2.Zero.
		/// </summary>
		public Vector2 GetDesiredPosition(BattlePosition position, bool fCasting)
		{
			float unitLengthMod = 128f;
			float battlePositionLength = unitLengthMod / 2f;
			float battlePositionX = battlePositionLength + ((fCasting) ? unitLengthMod : 0f);
			float battleOffsetX = 480f - battlePositionX;
			float battlePositionY = 240f;
			float battleOffsetY = unitLengthMod * 1.5f;
			Vector2 desiredPosition = Vector2.Zero;
			switch (position) {
				case BattlePosition.TopLeft: 		{ desiredPosition = new Vector2(battlePositionX, battlePositionY);
													  break; }
				case BattlePosition.TopRight:		{ desiredPosition = new Vector2(battleOffsetX, battlePositionY);
													  break; }
				case BattlePosition.MidLeft:		{ desiredPosition = new Vector2(battlePositionX, battlePositionY + battleOffsetY);
													  break; }
				case BattlePosition.MidRight:		{ desiredPosition = new Vector2(battleOffsetX, battlePositionY + battleOffsetY);
													  break; }
				case BattlePosition.BottomLeft:		{ desiredPosition = new Vector2(battlePositionX, battlePositionY + (battleOffsetY * 2f));
													  break; }
				case BattlePosition.BottomRight:	{ desiredPosition = new Vector2(battleOffsetX, battlePositionY + (battleOffsetY * 2f));
													  break; }
			}
			return desiredPosition;
		}
	}
}
