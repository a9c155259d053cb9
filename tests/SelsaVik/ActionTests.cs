/*
 * Tests the hero's actions on small rooms built by Dungeon, sharing the started game through the
 * "game" collection. Touch feeds one touch position to the user interface and returns the action
 * it proposes. Dungeon.Play then runs that action to its end, and the tests check tiles,
 * positions, scores and menus. Positions are compared after subtracting one, because the drawn
 * room starts at tile (1, 1).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using SelsaVik;
using SelsaVik.Actions;
using SelsaVik.Objects;
using SelsaVik.UI;
using Tests.Game;
using Xunit;

namespace Tests.SelsaVik
{
    /// <summary>The hero's actions: what a touch beside it asks for, and what attacks and doors do.</summary>
    [Collection("game")]
    public class ActionTests
    {
        private readonly StartedGame _game;
        public ActionTests(StartedGame game) { _game = game; }

        /// <summary>
        /// Runs one UI update with no elapsed time, no gestures and identity matrices, then returns
        /// whatever action that update left pending; a null position means no touch at all.
        /// </summary>
        private static IGameAction Touch(Dungeon d, Vector2? at)
        {
            var viewport = Matrix.Identity;
            var hack = Matrix.Identity;
            d.Game.UserInterface.Update(0, at, null, ref viewport, ref hack);
            return d.Game.UserInterface.GetAction();
        }

        [Fact]
        public void ATouchBesideTheHeroWalksOpensSwapsOrAttacks()
        {
            var d = new Dungeon(_game,
                "#####",
                "#.+##",
                "#A@M#");
            // The play area's centre, where the hero stands.
            var hero = new Vector2(240, 440);
            Assert.Null(Touch(d, null));
            // A touch 20 px right and 10 px down stays short of the 64-pixel steps used below, so
            // it lands on no neighbouring tile and proposes nothing.
            Assert.Null(Touch(d, hero + new Vector2(20, 10)));
            // The 10 px sideways drift still lands on the '+' straight above the hero, at room
            // tile (2, 1).
            Assert.IsType<OpenDoorAction>(Touch(d, hero + new Vector2(10, -64)));
            Assert.IsType<AttackAction>(Touch(d, hero + new Vector2(64, 0)));
            // The ally 'A' on the left trades places with the hero, so the hero ends at (1, 2) and
            // the slime at (2, 2).
            Dungeon.Play(Assert.IsType<SwitchPlacesAction>(Touch(d, hero + new Vector2(-64, 20))));
            Assert.Equal((1, 2), (d.Player.TileX - 1, d.Player.TileY - 1));
            Assert.Equal((2, 2), (d.Mobs[0].TileX - 1, d.Mobs[0].TileY - 1));
            // The same screen point still stands for the hero after the swap, so a touch above it
            // reaches floor tile (1, 1) and walks there.
            Dungeon.Play(Assert.IsType<MoveAction>(Touch(d, hero + new Vector2(0, -64))));
            Assert.Equal((1, 1), (d.Player.TileX - 1, d.Player.TileY - 1));
        }

        [Fact]
        public void AnAttackHurtsThenKillsAndTheKillPaysTheHero()
        {
            var d = new Dungeon(_game,
                "#####",
                "#@M.#");
            var slime = d.Mobs[0];
            d.Player.Strength = 12;
            int hp = slime.Statistics.HitPoints.Current;
            Dungeon.Play(new AttackAction(d.Player, slime));
            // Strength 12 must take at least 2 hit points yet leave the slime alive.
            Assert.InRange(slime.Statistics.HitPoints.Current, 1, hp - 2);
            Assert.Equal(0, d.Player.Statistics.ExperiencePoints.Current);
            // The attack leaves the hero drawn exactly on its own tile.
            Assert.Equal(d.Level.GetTileLocation(d.Player.TileX, d.Player.TileY), d.Player.Position);

            // One hit point left makes the next attack a kill.
            slime.Statistics.HitPoints.Current = 1;
            Dungeon.Play(new AttackAction(d.Player, slime));
            Assert.False(slime.IsAlive);
            Assert.Null(d.Tile(2, 1).Object);
            Assert.Equal(1, d.Game.MonstersKilled);
            Assert.Contains(Score.Type.MonstersKilled, d.Scores);
            // Both creatures are level 1, so the kill pays 5 × 1² / 1 = 5 experience.
            Assert.Equal(5, d.Player.Statistics.ExperiencePoints.Current);
            // Initialize rebuilds the level's creature lists, and the dead slime is left out of
            // them.
            d.Level.Initialize();
            Assert.DoesNotContain(slime, d.Level.Enemies);

            // A dead creature takes no more hits and pays nothing more.
            slime.TakeDamage(d.Player, new Damage(5, Damage.DamageType.Weapon));
            Assert.Equal(1, d.Game.MonstersKilled);
            Assert.Equal(5, d.Player.Statistics.ExperiencePoints.Current);
        }

        [Fact]
        public void ClosedDoorsOpenAndLockedOnesOnlyWithTheFloorsKey()
        {
            var d = new Dungeon(_game,
                "#####",
                "#+@L#");
            // Opening a door leaves the hero standing where it was.
            Dungeon.Play(new OpenDoorAction(d.Player, d.Tile(1, 1)));
            Assert.Equal(TileType.OpenDoor, d.Tile(1, 1).Type);
            Assert.Equal((2, 1), (d.Player.TileX - 1, d.Player.TileY - 1));

            // Without the floor's key, the locked door stays shut and a message menu opens
            // instead.
            Dungeon.Play(new OpenDoorAction(d.Player, d.Tile(3, 1)));
            Assert.Equal(TileType.LockedDoor, d.Tile(3, 1).Type);
            Assert.True(d.Game.UserInterface.InMenu);

            d.Level.HasKey = true;
            Dungeon.Play(new OpenDoorAction(d.Player, d.Tile(3, 1)));
            Assert.Equal(TileType.OpenDoor, d.Tile(3, 1).Type);
        }

        [Fact]
        public void APopUpClosedByBackDoesNotRunTheLastConfirmedActionAgain()
        {
            var d = new Dungeon(_game,
                "####",
                "#@L#");
            var ui = d.Game.UserInterface;
            var viewport = Matrix.Identity;
            var hack = Matrix.Identity;
            int okays = 0;
            // okays counts how many times this message's Okay handler runs.
            var ask = new PopUpMenu.Message("Switch to new Dungeon?");
            ask.OnOkay += () => okays++;
            ui.DisplayMessage(ask);
            ui.Update(1, null, null, ref viewport, ref hack);
            // Reads the popup's private Okay rectangle so the tap can hit its centre.
            var okay = StartedGame.Field<Rectangle>(StartedGame.Field<PopUpMenu>(ui, "popup"), "justOkayRect").Center.ToVector2();
            ui.Update(0, null, new[] { new GestureSample(GestureType.Tap, TimeSpan.Zero, okay, Vector2.Zero, Vector2.Zero, Vector2.Zero) }, ref viewport, ref hack);
            ui.Update(1, null, null, ref viewport, ref hack);
            Assert.Equal(1, okays);

            // The locked door's message, opened and then closed by Back.
            Dungeon.Play(new OpenDoorAction(d.Player, d.Tile(2, 1)));
            ui.Update(1, null, null, ref viewport, ref hack);
            // CloseMenu stands in for pressing Back; the updates that follow must not fire the
            // earlier Okay handler a second time.
            ui.CloseMenu();
            ui.Update(0, null, null, ref viewport, ref hack);
            ui.Update(1, null, null, ref viewport, ref hack);
            Assert.False(ui.InMenu);
            Assert.Equal(1, okays);
        }
    }
}
