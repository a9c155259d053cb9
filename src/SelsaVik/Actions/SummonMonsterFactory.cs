/*
 * Summons an allied creature in two stages. The first GetAction asks the selector for a creature
 * type; its callback either cancels the handler or records the type and creates the creature. A
 * gesture then picks an empty, visible tile the creature can stand on, and the next GetAction
 * places the creature there, sets its level and ally input, charges the selector, updates scores
 * and returns a SpellEffectAction whose begin adds the creature to the level and whose end deals
 * it damage equal to its current hit points. Summoning is disabled while the level already has two
 * allies.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.Objects;
using SelsaVik.Objects.Mobs;
using SelsaVik.Actions.SpellEffects;
using CreatureType = SelsaVik.Objects.Mobs.CreatureFactory.CreatureType;
using SelsaVik.AI;
using SelsaVik.UI;

namespace SelsaVik.Actions
{
    public class SummonMonsterFactory : ActionFactory
    {
        /// <summary>
        /// Destination tile from the last valid gesture.
        /// </summary>
        Tile target = null;
        /// <summary>
        /// None means no creature has been chosen yet; it is reset after a summon or a rejected
        /// tile.
        /// </summary>
        CreatureType type = CreatureType.None;
        /// <summary>
        /// Created on selection and handed over, then cleared, by GetAction.
        /// </summary>
        public Mobile monster;
        IMonsterSelector selector;

        public SummonMonsterFactory(IMonsterSelector selector)
        {
            this.selector = selector;
        }

        public override bool ActiveEffect
        {
            get
            {
                return false;
            }
        }

        public override bool IsEnabled
        {
            // With one ally the summon is enabled; with two it is not.
            get { return ui.Mob.Level.Allies.Count < 2; } 
        }

        /// <summary>
        /// Keeps the selector from being opened again while a choice is pending.
        /// </summary>
        bool selecting;

        void onSelected(CreatureType type)
        {
            selecting = false;

            // A None choice clears the selection and cancels the handler in the UI.
            if (type == CreatureType.None)
            {
                this.type = CreatureType.None;
                monster = null;
                ui.CancelActionHandler();
                return;
            }

            this.type = type;
            // A fresh creature is built for each choice; it is only placed when GetAction runs.
            monster = CreatureFactory.CreateCreature(type);
        }

        public override bool HandleGesture(GestureSample gesture, Microsoft.Xna.Framework.Vector2 fixedPosition)
        {
            // Until a creature is chosen every gesture is accepted, leaving GetAction to start or
            // wait for selection.
            if (type == CreatureType.None)
                return true;

            if (monster == null)
                return true;

            bool tileIsValid = true;

            var tile = ui.GetTileAt(fixedPosition);

            if (tile == null)
                return false;

            // A tile is rejected if it is occupied, of a type the creature collides with, or not
            // visible to the player.
            if (tile.Object != null)
            {
                tileIsValid = false;
            }
            else if (monster.CollidesWith(tile.Type))
            {
                tileIsValid = false;
            }
            else if (tile.PlayerVisibility <= 0)
            {
                tileIsValid = false;
            }

            if (tileIsValid)
            {
                target = tile;
            }
            else
            {
                target = null;
            }

            // A rejected tile also resets the type, so the next GetAction opens the selector
            // again.
            if (target == null)
                type = CreatureType.None;

            return target != null;
        }

        public override IGameAction GetAction()
        {

            // First stage: start selection once and return null until the callback and a valid
            // tile have arrived.
            if (type == CreatureType.None)
            {
                if (!selecting)
                {
                    selecting = true;
                    selector.BeginSelectMonster(onSelected);
                }

                return null;
            }

            // A type is chosen but no valid tile has been picked yet.
            if (target == null || this.monster == null)
                return null;

            // The lambdas below capture this local, so clearing the field does not affect them.
            var monster = this.monster;
            this.monster = null;

            // The creature is set up at the chosen tile's coordinates.
            monster.Initialize(ui.Mob.Level, target.TileX, target.TileY);

            int adj = 0;

            // Level adjustment by kind: elementals 0, king skeleton and king zombie 1, minotaur
            // and dragons 2, any other type 0.
            switch (type)
            {
                case CreatureType.ElementalNone:
                case CreatureType.ElementalFire:
                case CreatureType.ElementalLightning:
                case CreatureType.ElementalIce:
                case CreatureType.ElementalAcid:
                case CreatureType.ElementalWater:
                case CreatureType.ElementalDark:
                case CreatureType.ElementalLight:
                case CreatureType.ElementalPoison:
                case CreatureType.ElementalEarth:
                case CreatureType.ElementalAir:
                case CreatureType.ElementalSand:
                case CreatureType.ElementalStone:
                case CreatureType.ElementalSteam:
                case CreatureType.ElementalMetal:
                case CreatureType.ElementalGold:
                    adj = 0;
                    break;

                case CreatureType.KingSkeleton:
                case CreatureType.KingZombie:
                    adj = 1;
                    break;

                case CreatureType.Minotaur:
                    adj = 2;
                    break;

                case CreatureType.DragonRed:
                case CreatureType.DragonBlue:
                case CreatureType.DragonYellow:
                case CreatureType.DragonGreen:
                case CreatureType.DragonBlack:
                case CreatureType.DragonGray:
                    adj = 2;
                    break;

                default:
                    break;
            }

            // Player level minus 3, plus half of Intellect rounded down, plus the adjustment.
            // Example: level 10, Intellect 7 and a red dragon give 10 - 3 + 3 + 2 = 12.
            monster.Statistics.Level = ui.Mob.Statistics.Level - 3 + ui.Mob.Statistics.Intellect.Current / 2 + adj;
            // Input is set before the effect adds the creature to the level.
            monster.Input = new AllyInput(monster);

            // Unlike the buffs, this effect uses Ticks -1 instead of an Intellect-based count.
            SpellEffect effect = new SpellEffect(ui.Mob, "Summon")
            {
                OnEffectBegins = () =>
                {
                    ui.Mob.Level.AddObject(monster);
                },
            
                OnEffectEnds = () =>
                {
                    // Damage equals the creature's current hit points and has no attacker.
                    monster.TakeDamage(null, new Damage(monster.Statistics.HitPoints.Current, Damage.DamageType.Unknown));
                },

                Ticks = -1,  
            };

            // The cost is paid only here, after placement has been set up, so cancelled or
            // rejected summons cost nothing.
            selector.PayCost(type);

            ui.Mob.Level.Game.Scoreboard.IncreaseScore(Score.Type.CreaturesSummoned, 1);

            // Extra score for gold elementals and for any dragon colour.
            switch (type)
            {
                case CreatureType.ElementalGold: ui.Mob.Level.Game.Scoreboard.IncreaseScore(Score.Type.GoldElementalsSummoned, 1); break;
                case CreatureType.DragonRed: 
                case CreatureType.DragonBlue: 
                case CreatureType.DragonYellow: 
                case CreatureType.DragonGreen: 
                case CreatureType.DragonBlack: 
                case CreatureType.DragonGray: 
                    ui.Mob.Level.Game.Scoreboard.IncreaseScore(Score.Type.DragonsSummoned, 1);
                    break;

                default: break;
            }

            // Reset so the next use starts again at creature selection.
            type = CreatureType.None;
            target = null;
            selecting = false;

            // The action is built on the summoned creature, while the effect itself was created
            // with the caster.
            return new SpellEffectAction(monster, effect);
        }
        /// <summary>
        /// Draws only once a creature is chosen, previewing placement within six tiles of the
        /// player.
        /// </summary>
        public override void Draw(float elapsed, SpriteBatch spriteBatch, Rectangle area)
        {
            if (monster == null)
                return;

            for (int x = -6; x < 7; ++x)
            {
                for (int y = -6; y < 7; ++y)
                {
                    if (ui.Mob.TileX + x >= 0)
                        if (ui.Mob.TileX + x < ui.Mob.Level.Width)
                            if (ui.Mob.TileY + y >= 0)
                                if (ui.Mob.TileY + y < ui.Mob.Level.Height)
                                {
                                    // Grey marks tiles the creature cannot use: the player's own,
                                    // occupied, unseen, or of a type the creature collides with.
                                    if ((x == 0 && y == 0) ||
                                        ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].Object != null ||
                                        ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].PlayerVisibility <= 0 ||
                                        monster.CollidesWith(ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].Type))
                                    {
                                        ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].Color = Color.Gray;
                                    }
                                    else if (ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].PlayerVisibility > 0 &&
                                        !ui.Mob.CollidesWith(ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].Type))
                                    {
                                        // Red marks candidates only where the player could also
                                        // enter the tile type; tiles that only the creature can
                                        // enter keep their current colour.
                                        ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].Color = new Color(255, 0, 0);
                                    }
                                }
                }
            }
        }
    }
}
