using System.Linq;
using MiveNix.Screens;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using MiveNix.Animation;
using Taptitude.Screens.Games.Snake;

namespace Taptitude.Screens
{
    /// <summary>
    /// Level screen of the snake game
    /// </summary>
    public class NomNomSnakeScreen : SnakeScreen
    {
        #region Constants

        /// <summary>
        /// Initial snake length
        /// </summary>
        private const int c_initialLength = 3;

        #endregion

        #region Member Variables

        /// <summary>
        /// The alt id of the touch
        /// </summary>
        private int _touchID = -1;

        /// <summary>
        /// The snake' available touch position
        /// </summary>
        private Vector2 _touchPos;

        /// <summary>
        /// Whether touchpos has changed since last eval
        /// </summary>
        private bool _touchPosValid;

        #region Gameplay rendering stuffz

        /// <summary>
        /// The layer containing all the snake
        /// </summary>
        private ScreenLayer _snakeLayer;

        /// <summary>
        /// The head node of the snake
        /// </summary>
        private SnakeNodeSprite _headNode;

        #endregion

        #region Gameplay rendering stuffz

        private TaptitudeCircleSprite _nom;
        private int _nomsEaten = 0;
        private CoinLoot _coin;

        #endregion

        /// <summary>
        /// Whether the snake should grow when it next moves
        /// </summary>
        private bool _needGrow;

        #endregion

        #region Constructor

        /// <summary>
        /// The game field is drawn over the background at half its normal opacity.
        /// </summary>
        public NomNomSnakeScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            BackgroundOpacityMultiplier = 0.5f;
        }

        #endregion

        #region Upgrade Stuff

        private bool _blingblingEnabled;
        private bool _stuntedGrowthEnabled;

        /// <summary>
        /// Both flags are re-read for this level's ID on each reset, so the upgrade state is never
        /// carried over between levels.
        /// </summary>
        public override void ResetUpgrades(Upgrades.UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            _blingblingEnabled = inventory.IsUpgradeEnabled("Bling", LevelDescriptor.ID);
            _stuntedGrowthEnabled = inventory.IsUpgradeEnabled("StuntedGrowth", LevelDescriptor.ID);
        }

        #endregion

        /// <summary>
        /// The snake layer is added before base.LoadLevel adds the wall layer. LoadSnake and
        /// SpawnNom need the _bounds that the base call sets, so they must run after it.
        /// </summary>
        public override void LoadLevel()
        {
            _snakeLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            // Call base function
            base.LoadLevel();

            LoadSnake();

            SpawnNom();
        }

        /// <summary>
        /// Creates a snake node sprite for this screen
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        protected SnakeNodeSprite CreateSnakeNode(Vector2 pos)
        {
            // Passing this screen lets each node reach the screen; all nodes share the wall radius
            // so the collision sums stay on grid.
            return new SnakeNodeSprite(ScreenManager.Game.Content, this)
            {
                Radius = c_nodeRadius,
                StrokeColor = Theme.CircleStrokeColor,
                Color = Theme.CircleColor,
                StrokeThickness = 4,
                Position = pos
            };
        }

        /// <summary>
        /// Builds the head first at X offset 64 + 96, then each later node 32 further left. Each
        /// new node is linked behind the previous one, so Previous always walks from head toward
        /// tail.
        /// </summary>
        protected void LoadSnake()
        {
            SnakeNodeSprite prevSprite = null;  // Head or tail of appendage
            SnakeNodeSprite curSprite;          // Next sprite

            for (int i = 0; i < c_initialLength; i++)
            {
                // Create snake sprite
                curSprite = CreateSnakeNode(_bounds.Min + new Vector2(64 + 32 * (c_initialLength - i), 64));

                // Add to screen
                _snakeLayer.SpriteManager.Root.Children.Add(curSprite);

                if (i == 0)
                {
                    prevSprite = curSprite;

                    _headNode = curSprite;

                    _headNode.Color = Color.HotPink;

                    // Configure head instructions
                    _headNode.Instruction = SnakeyInstruction.Right;

                    // This handler is the tick of the game: it runs each time the head finishes a
                    // move. The order is eat, then steer, then grow.
                    _headNode.InstructionComplete += (s, e) =>
                    {
                        // Eat node
                        if (!IsComplete)
                        {
                            // Eat the nom
                            if (_nom != null)
                            {
                                var diff = _headNode.Position - _nom.Position;

                                // Two 16-radius circles touch when their centres are less than 32
                                // apart, which in practice means the same grid cell.
                                if (diff.Length() < (_headNode.Radius + _nom.Radius))
                                {
                                    // Yes
                                    _nomsEaten++;

                                    _nom.Explode(ClockManager, 10, .75f, 150);

                                    // Grow the snake
                                    _needGrow = _stuntedGrowthEnabled ? ((_nomsEaten % 2) == 0) : true;

                                    // Spawn another nom
                                    SpawnNom();

                                    // Only one coin exists at a time. A new one is spawned here
                                    // only when none is on the field.
                                    if(_coin == null && _blingblingEnabled)
                                    {
                                        SpawnCoin();
                                    }
                                }
                            }

                            // Eat our bling
                            if (_coin != null)
                            {
                                // Diameter cut
                                if ((_headNode.Position - _coin.Sprite.Position).Length() < _headNode.Radius * 2f)
                                {
                                    _coin.Collect();

                                    for (int j = 0; j < 10; j++)
                                    {
                                        AddParticle(_snakeLayer, _coin.Sprite.Position, Theme.ParticleColor);
                                    }

                                    // The reference is cleared before respawning, so SpawnCoin's
                                    // overlap check ignores the coin just collected.
                                    _coin = null;

                                    if(_blingblingEnabled)
                                    {
                                        SpawnCoin();
                                    }
                                }
                            }

                            // Steer the snake
                            _headNode.Instruction = GetNextInstruction();

                            // Grow the snake if we nom'ed
                            if (_needGrow)
                            {
                                // Growing happens after the new instruction is set, so the
                                // inserted node copies the head's current direction.
                                GrowSnake();

                                _needGrow = false;
                            }
                        }
                    };
                }
                else
                {
                    curSprite.Next = prevSprite;
                    prevSprite.Previous = curSprite;
                    // Body nodes start with the head's direction so the whole snake first moves as
                    // a line.
                    curSprite.Instruction = prevSprite.Instruction;
                    prevSprite = curSprite;
                }
            }
        }

        protected override void OnUpdate(MiveNix.Core.GameEngineTime time)
        {
            base.OnUpdate(time);

            // Determine touches
            if (!IsComplete)
            {
                HitTestSnake();
            }
        }

        protected void SpawnCoin()
        {
            Vector2 spawn = Vector2.Zero;
            bool spawnValid = true;
            int c = 0;

            // Retries a random grid cell until it hits no node's DesiredPosition and not the nom.
            // After 500 tries it keeps the last cell even if it overlaps.
            do
            {
                // Compute random node position
                int x = MathUtil.RandomInt(1, (int)(_bounds.Width / 32));
                // Cell indices start at 1, so the spawn is never placed on the top or left wall
                // line.
                int y = MathUtil.RandomInt(1, (int)(_bounds.Height / 32));

                // Contain within bounds
                spawn = new Vector2(_bounds.Min.X + (x * (2 * c_nodeRadius)),
                    _bounds.Min.Y + (y * (2 * c_nodeRadius)));

                // Check with all nodes in the snake
                SnakeNodeSprite curSprite = _headNode;
                while (curSprite != null)
                {
                    if (curSprite.DesiredPosition == spawn)
                    {
                        break;
                    }

                    curSprite = curSprite.Previous;
                }

                // Make invalid value if we found a sprite :/
                if (curSprite == null)
                {
                    // Check if our position is good for a nom
                    if (_nom == null || _nom.Position != spawn)
                    {
                        spawnValid = false;
                        break;
                    }
                }

                c++;
            } while (spawnValid && c < 500);

            _coin = new CoinLoot(this, _wallLayer.SpriteManager.Root, spawn, 0f);

            var itemBounds = _coin.Sprite.BoundingRectangle(1f);
            // The coin art is scaled to exactly one 32-unit cell, whatever its source size.
            var xScale = ((2 * c_nodeRadius) / itemBounds.Width);
            var yScale = ((2 * c_nodeRadius) / itemBounds.Height);

            _coin.Sprite.Scale = new Vector2(xScale, yScale);
        }

        /// <summary>
        /// Works like SpawnCoin but avoids the coin instead of the nom; the same 500-try limit
        /// applies.
        /// </summary>
        protected void SpawnNom()
        {
            Vector2 spawn = Vector2.Zero;
            bool spawnValid = true;
            int c = 0;

            do
            {
                // Compute random node position
                int x = MathUtil.RandomInt(1, (int)(_bounds.Width / 32));
                int y = MathUtil.RandomInt(1, (int)(_bounds.Height / 32));

                // Contain within bounds
                spawn = new Vector2(_bounds.Min.X + (x * (2 * c_nodeRadius)),
                    _bounds.Min.Y + (y * (2 * c_nodeRadius)));

                // Check with all nodes in the snake
                SnakeNodeSprite curSprite = _headNode;
                while (curSprite != null)
                {
                    if (curSprite.DesiredPosition == spawn)
                    {
                        break;
                    }

                    curSprite = curSprite.Previous;
                }

                // Make invalid value if we found a sprite :/
                if (curSprite == null)
                {
                    // Check if our position is good for a nom
                    if (_coin == null || _coin.Sprite.Position != spawn)
                    {
                        spawnValid = false;
                        break;
                    }
                }

                c++;
            } while (spawnValid && c < 500);

            // Create our circle sprite
            _nom = new TaptitudeCircleSprite(ScreenManager.Game.Content)
            {
                Radius = c_nodeRadius,
                StrokeThickness = 4,
                Color = Color.White,
                StrokeColor = Theme.CircleColor,
                Position = spawn
            };

            // The nom is added to the wall layer, so it is drawn beneath the snake layer added
            // earlier.
            _wallLayer.SpriteManager.Root.Children.Add(_nom);
        }

        /// <summary>
        /// Tests for collision and whether user lost
        /// </summary>
        protected void HitTestSnake()
        {
            // Check for snake collision
            SnakeNodeSprite curNode = _headNode.Previous;

            // Check for death
            if (curNode != null)
            {
                // Skip next 2 nodes after head
                curNode = curNode.Previous;
                while(curNode != null)
                {
                    if ((_headNode.Position - curNode.Position).Length() < (_headNode.Radius + curNode.Radius))
                    {
                        OnLevelComplete();
                        break;
                    }
                    curNode = curNode.Previous;
                }
            }

            // Check for wall collision
            if (!IsComplete && !BoundingRect.ContainsPoint(new BoundingRect(_bounds.Min + new Vector2(c_nodeRadius),
                _bounds.Max - new Vector2(c_nodeRadius)), _headNode.Position))
            {
                OnLevelComplete();
            }
        }

        /// <summary>
        /// The new node is inserted right behind the head at the head's position, not at the tail.
        /// Every node behind it skips one instruction, so the body pauses a step while the head
        /// moves on. This needs at least one body node.
        /// </summary>
        private void GrowSnake()
        {
            // Add a new sprite to the game ^_^
            var newNode = CreateSnakeNode(_headNode.Position);

            _snakeLayer.SpriteManager.Root.Children.Add(newNode);

            // Add to the tail
            var tailElement = _headNode.Previous;

            _headNode.Previous = newNode;
            newNode.Next = _headNode;
            newNode.Previous = tailElement;
            newNode.Instruction = _headNode.Instruction;

            tailElement.Next = newNode;

            tailElement = newNode;

            // Prevent next instruction
            while (tailElement != null)
            {
                tailElement.SkipNextInstruction = true;

                tailElement = tailElement.Previous;
            }
        }

        /// <summary>
        /// Each tap only turns the snake 90 degrees. A vertical heading turns toward the side of
        /// the tap, and a horizontal heading turns toward the tap's height. Reversing is never
        /// possible, and a tap is consumed once.
        /// </summary>
        private SnakeyInstruction GetNextInstruction()
        {
            // Default instruction
            SnakeyInstruction inst = _headNode.Instruction;
            SnakeyInstruction input = inst;
            if (_touchPosValid && !IsComplete)
            {
                Vector2 curHeadPos = _headNode.Position;
                Vector2 diff = _touchPos - curHeadPos;

                // Switch direction to match coordinate quadrants
                switch (inst)
                {
                    case SnakeyInstruction.Up:
                    case SnakeyInstruction.Down:
                        input = (diff.X > 0) ? SnakeyInstruction.Right : SnakeyInstruction.Left;
                        break;
                    default:
                        input = (diff.Y > 0) ? SnakeyInstruction.Down : SnakeyInstruction.Up;
                        break;
                }

                _touchPosValid = false;
            }

            return input;
        }

        public override void UpdateScore()
        {
            Score = _nomsEaten;
        }

        #region Touch Handlers

        /// <summary>
        /// Overwritten - Adjust the touch position of the snake, starts coroutine if coroutine hasn't already been
        /// initiated with this id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="position"></param>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            // Update touch pos, but only if we're not done
            if (!IsComplete && !IsPaused && !UpgradeHudHandledInput && _touchID == -1)
            {
                _touchID = id;

                // Compute linear movement
                _touchPos = position;
                _touchPosValid = true;

                // The current move is cancelled so the turn applies at once instead of waiting for
                // the next cell.
                _headNode.CancelCurrentInstruction();
            }

            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// Overwritten - Adjust the touch position of the snake, starts coroutine if coroutine hasn't already been
        /// initiated with this id.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="position"></param>
        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            // Update touch pos, but only if we're not done
            if (!IsComplete)
            {
                if (id == _touchID)
                {
                    _touchID = -1;
                }
            }
        }

        #endregion

        /// <summary>
        /// Marks every body node Dead right away but the head only after the loop, and staggers the
        /// explosions from head to tail across FinishTransitionLength. For example, 4 nodes give a
        /// spacing of length / 5.
        /// </summary>
        public override void OnLevelComplete()
        {
            base.OnLevelComplete();

            // Count snake length
            int snakeLength = 1;

            // Create explosions around the snake
            var pivot = _headNode.Previous;
            while (pivot != null)
            {
                snakeLength++;

                pivot = pivot.Previous;
            }

            // Setup time
            float time = 0;

            // Explode from head to tail
            pivot = _headNode;
            while (pivot != null)
            {
                // Setup capture
                SnakeNodeSprite tailCur = pivot;

                if (tailCur != _headNode)
                {
                    tailCur.Instruction = SnakeyInstruction.Dead;
                }

                // Explode in
                Timer t = new Timer(ClockManager, time, true, (s, e) =>
                {
                    // Explode
                    tailCur.Explode(ClockManager, 12, .75f, 100);
                });

                time += FinishTransitionLength / ((float)snakeLength + 1);

                pivot = pivot.Previous;
            }

            _headNode.Instruction = SnakeyInstruction.Dead;
        }

        public override void OnLootCollected(Loot loot)
        {
            // Call base function
            base.OnLootCollected(loot);

            if(loot is CoinLoot)
            {
                // Each coin adds 8 bonus coins on top of the base handling.
                BonusCoins += 8;
            }
        }
    }
}
