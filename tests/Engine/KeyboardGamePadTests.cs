using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiveNix.Input;
using MiveNix.Util;
using Tests.Game;
using Xunit;

namespace Tests.Engine
{
    [Collection("game")]
    public class KeyboardGamePadTests
    {
        private readonly StartedGame _game;

        public KeyboardGamePadTests(StartedGame game)
        {
            _game = game;
        }

        [Fact]
        public void TheRightStickKeysMoveItAsTheLeftStickKeysMoveTheLeftStick()
        {
            var keys = StartedGame.HeldKeys;
            var pad = ServiceCache<IInputManager>.Get(_game.Game).GamePads[PlayerIndex.One];

            // Top, right, left and bottom key of each cluster: T F G H on the left, I J K L on the right.
            foreach (var (left, right) in new[] { (Keys.T, Keys.I), (Keys.H, Keys.L), (Keys.F, Keys.J), (Keys.G, Keys.K) })
            {
                keys.Add(left);
                keys.Add(right);
                _game.Step();
                keys.Remove(left);
                keys.Remove(right);
                Assert.NotEqual(Vector2.Zero, pad.State.ThumbSticks.Left);
                Assert.Equal(pad.State.ThumbSticks.Left, pad.State.ThumbSticks.Right);
            }
            _game.Step();
        }
    }
}
