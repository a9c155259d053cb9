/*
 * Runs the in-game screen of a tile-based touch game: the play view, the buttons above and below
 * it, a slide-in map and main menu, and a modal pop-up. Update reads one frame of touch input.
 * Taps become button presses, screen transitions or input for the active action handler, and the
 * held touch point is stored for later. GetAction then turns that stored touch, or the active
 * handler, into at most one IGameAction per call. PreDraw renders the level into an off-screen
 * texture, and Draw composes the current screen, or two sliding screens during a transition.
 * LoadContent must run before drawing, SetMobile before anything that reads Mob, Update before
 * GetAction, and PreDraw before Draw.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using SelsaVik.Objects;
using SelsaVik.Actions;
using SelsaVik.Particles;


namespace SelsaVik.UI
{
    /// <summary>
    /// Holds all screen, transition, flash and action-handler state for one player character and
    /// one fixed screen rectangle.
    /// </summary>
    public class UserInterface
    {
        /// <summary>
        /// Screens the interface can show; None marks a running transition whose endpoints are held
        /// in transitionFrom and transitionTo.
        /// </summary>
        enum Target
        {
            None = 0,
            Game,
            Map,
            Stats,
            Inventory,
            Menu,
        }

        /// <summary>
        /// The screen that currently owns input; it is set to None for exactly transitionMaxTime
        /// seconds while one screen slides into another.
        /// </summary>
        private Target menuTarget = Target.Game;
        /// <summary>
        /// Seconds spent in the current transition; Update resets it to zero when the transition
        /// completes.
        /// </summary>
        private float transitionTimer = 0f;
        private float transitionMaxTime = 0.5f;
        private Target transitionFrom = Target.None, transitionTo = Target.None;
        private Color bgColor = Color.Black, flashColor = Color.Red;
        /// <summary>
        /// Remaining seconds of the background flash; Update toggles bgColor between black and
        /// flashColor every flashRate seconds until this reaches zero.
        /// </summary>
        private float flashTime = 0f;
        private float flashRate = 0.05f;
        private float timeToFlash = 0f;
        /// <summary>
        /// The play rectangle in viewport coordinates; the button rows sit 18 units outside its top
        /// and bottom edges.
        /// </summary>
        private Rectangle area = new Rectangle();
        private Mobile userCharacter = null;
        private RenderTarget2D levelTexture = null;
        private Texture2D bit = null, progressTexture;
        private SpritePlayer hudSpritePlayer;
        /// <summary>
        /// Cleared at the start of every input pass in Update.
        /// </summary>
        private bool[] buttonClicks = new bool[6];
        /// <summary>
        /// Hit boxes for the six 128 by 128 buttons: indices 0 to 2 form the row above the play
        /// area and 3 to 5 the row below it.
        /// </summary>
        private Rectangle[] buttonAreas = new Rectangle[6];
        private Sprite noneSprite = null;
        private Texture2D invTexture;
        private GraphicsDevice graphicsDevice = null;
        private SpriteBatch spriteBatch = null;
        private SpriteFont lgFont = null, smFont = null;
        private PopUpMenu popup = new PopUpMenu();

        /// <summary>
        /// Slide distances for transitions: screens travel 720 units vertically or 600 units
        /// horizontally while percentage goes from 0 to 1.
        /// </summary>
        private Vector2 upOffset = new Vector2(0, -720);
        private Vector2 downOffset = new Vector2(0, 720);
        private Vector2 leftOffset = new Vector2(-600, 0);
        private Vector2 rightOffset = new Vector2(600, 0);

        private TouchArea playArea = null;
        private ActionHandler activeHandler = null;
        /// <summary>
        /// Slots 1 and 2 are bound to buttons 4 and 5 and drawn by DrawHud; SetActionHandler
        /// ignores indices outside the three slots.
        /// </summary>
        private ActionHandler[] actionHandlers = new ActionHandler[3];
        /// <summary>
        /// Touch point stored by Update and read by GetAction, in the same coordinates as area.
        /// </summary>
        private Vector2? touchLocation = null;

        /// <summary>
        /// closeActiveHandler asks the next GetAction call to drop the active handler and return no
        /// action; while working is set, taps on the main menu are ignored.
        /// </summary>
        private bool closeActiveHandler = false, working = false;

        /// <summary>
        /// Set by CloseMenu and consumed by the next Update, whether or not a menu is open at that
        /// time.
        /// </summary>
        private bool shouldCloseMenu = false;

        /// <summary>
        /// Starts a half-second flash. Setting timeToFlash to zero makes the very next Update
        /// switch the background to the given color.
        /// </summary>
        public void Flash(Color color)
        {
            flashColor = color;
            flashTime = 0.5f;
            timeToFlash = 0;
        }

        /// <summary>
        /// Drops the handler immediately and also raises the close flag, so the next GetAction in
        /// the game screen returns null once and clears the flag.
        /// </summary>
        public void CancelActionHandler()
        {
            closeActiveHandler = true;
            activeHandler = null;
        }

        public Mobile Mob { get { return userCharacter; } }
        public Texture2D BitTexture { get { return bit; } }
        public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }
        public SpriteFont SmallFont { get { return smFont; } }
        public SpriteFont LargeFont { get { return lgFont; } }

        /// <summary>
        /// True while a pop-up is shown or the map or main menu is settled on screen; it is false
        /// during a transition.
        /// </summary>
        public bool InMenu { get { return popup.HasMessage || menuTarget == Target.Map || menuTarget == Target.Menu; } }
        public void CloseMenu() { shouldCloseMenu = true; }

        public void DisplayMessage(PopUpMenu.Message message)
        {
            popup.DisplayMessage(message);
        }

        /// <summary>
        /// Enabling gestures with OR keeps any gesture types that other code already enabled.
        /// Buttons are laid out 128 wide with a 24-unit gap, so with area.Left = 0 the columns
        /// start at 0, 152 and 304.
        /// </summary>
        public UserInterface(Rectangle area)
        {
            this.area = area;
            playArea = new TouchArea(area);
            TouchPanel.EnabledGestures |= GestureType.Tap | GestureType.VerticalDrag;
            for (int i = 0; i < 6; ++i)
                buttonClicks[i] = false;
            buttonAreas[0] = new Rectangle(area.Left, area.Top - 128 - 18, 128, 128);
            buttonAreas[1] = new Rectangle(area.Left + 128 + 24, area.Top - 128 - 18, 128, 128);
            buttonAreas[2] = new Rectangle(area.Left + 2 * (128 + 24), area.Top - 128 - 18, 128, 128);
            buttonAreas[3] = new Rectangle(area.Left, area.Bottom + 18, 128, 128);
            buttonAreas[4] = new Rectangle(area.Left + 128 + 24, area.Bottom + 18, 128, 128);
            buttonAreas[5] = new Rectangle(area.Left + 2 * (128 + 24), area.Bottom + 18, 128, 128);
        }

        public void SetActionHandler(int index, ActionHandler handler)
        {
            if (0 <= index && index < actionHandlers.Length)
                actionHandlers[index] = handler;
        }

        /// <summary>
        /// Needs hudSpritePlayer to be set before it is called, because it immediately starts the
        /// character's default sprite on it.
        /// </summary>
        public void SetMobile(Mobile mob)
        {
            userCharacter = mob;
            hudSpritePlayer.PlaySprite(mob.DefaultSprite, true);
        }

        /// <summary>
        /// Must run before the first Draw: it creates the sprite batch and a render target the size
        /// of area, into which Render draws the level.
        /// </summary>
        public void LoadContent(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            spriteBatch = new SpriteBatch(graphicsDevice);
            levelTexture = new RenderTarget2D(graphicsDevice, area.Width, area.Height);
            bit = contentManager.Load<Texture2D>("bit");
            progressTexture = contentManager.Load<Texture2D>("Sprites\\ProgressBar");

            smFont = contentManager.Load<SpriteFont>("Fonts\\nes_small");
            lgFont = contentManager.Load<SpriteFont>("Fonts\\nes_large");
            Texture2D s = contentManager.Load<Texture2D>("Sprites\\Upgrades/None");
            noneSprite = new Sprite(s, new Rectangle(0, 0, s.Width, s.Height));

            MenuBox.LoadContent(contentManager);
            ParticleManager.LoadContent(contentManager);
            popup.LoadContent(contentManager, graphicsDevice);
        }

        /// <summary>
        /// Converts a point in the play view to world units by treating the centre of area as the
        /// character's position. For example, with the character at (320, 320), a point 10 units
        /// right of centre maps to (330, 320).
        /// </summary>
        public Vector2 GetWorldPosition(Vector2 screenPosition)
        {
            return Mob.Position + screenPosition - new Vector2(area.Center.X, area.Center.Y);
        }

        /// <summary>
        /// Maps a screen point to the level tile under it, or null when the point is outside area
        /// or outside the level grid.
        /// </summary>
        public Tile GetTileAt(Vector2 position)
        {
            if (area.Left > position.X || area.Right < position.X || area.Top > position.Y || area.Bottom < position.Y)
                return null;
            // The 8-unit downward shift and the division by 32 treat each tile as 32 units square
            // around the character's tile. For example, a point at centre + (40, 20) becomes (40,
            // 28) / 32 = (1.25, 0.875), which rounds to (1, 1), so the tile is one right and one
            // down. Math.Round rounds halves to even.
            Vector2 offset = position - new Vector2(area.Center.X, area.Center.Y);
            offset.Y += 8;
            int x = Mob.TileX, y = Mob.TileY;
            offset /= 32;
            x += (int)Math.Round(offset.X);
            y += (int)Math.Round(offset.Y);
            if (x < 0 || Mob.Level.Width <= x || y < 0 || Mob.Level.Height <= y)
                return null;
            return Mob.Level.Tiles[x, y];
        }

        /// <summary>
        /// Per-frame input and state step. The flash runs first. A pending close request or an open
        /// pop-up then ends the frame early, so taps are only processed when neither applies.
        /// </summary>
        public void Update(float elapsed, Vector2? touchLocation, IList<GestureSample> gestures, ref Matrix viewportMatrix, ref Matrix touchHackMatrix)
        {
            // Update flash...
            if (flashTime > 0f)
            {
                // timeToFlash starts at zero from Flash, so the first step goes negative and
                // toggles at once. After that the color toggles every 0.05 s, about ten times over
                // the 0.5 s flash.
                flashTime -= elapsed;
                timeToFlash -= elapsed;
                if (flashTime <= 0f)
                    bgColor = Color.Black;
                else if (timeToFlash <= 0f)
                {
                    timeToFlash = flashRate;
                    if (bgColor == Color.Black)
                        bgColor = flashColor;
                    else
                        bgColor = Color.Black;
                }
            }

            // A close request shuts the pop-up if there is one; otherwise it starts a slide from
            // the map or menu back to the game. Returning here skips input for this frame.
            if (InMenu && shouldCloseMenu)
            {
                if (popup.HasMessage)
                    popup.Close();
                else if (menuTarget == Target.Map || menuTarget == Target.Menu)
                {
                    transitionFrom = menuTarget;
                    menuTarget = Target.None;
                    transitionTo = Target.Game;
                }
                shouldCloseMenu = false;
                return;
            }

            // Clearing the flag here drops any close request made while no menu was open.
            shouldCloseMenu = false;
            // While a pop-up is shown it receives all input. Returning before the transition
            // switch also pauses any running transition timer.
            if (popup.HasMessage)
            {
                popup.Update(elapsed, touchLocation, gestures, ref viewportMatrix, ref touchHackMatrix);
                return;
            }

            // Stored even when null, so GetAction sees a released touch as no movement.
            this.touchLocation = touchLocation;
            for (int i = 0; i < 6; ++i)
                buttonClicks[i] = false;
            if (gestures != null)
            {
                foreach (GestureSample gs in gestures)
                {
                    switch (gs.GestureType)
                    {
                        case GestureType.Tap:
                            // Undoes the touch scaling and then the viewport transform that Draw
                            // applies, so tap positions can be compared directly with buttonAreas
                            // and area.
                            Vector2 pos = Vector2.Transform(gs.Position, touchHackMatrix * Matrix.Invert(viewportMatrix));

                            // Special handling here
                            switch (menuTarget)
                            {
                                // In the game screen the buttons are tested in index order and
                                // only the first hit counts. The hit tests use strict
                                // inequalities, so a tap exactly on a button edge misses it.
                                case Target.Game:
                                    // Button 0 slides the main menu in and button 1 slides the map
                                    // in; setting menuTarget to None is what starts the timer in
                                    // the switch at the end of Update.
                                    if (buttonAreas[0].Left < pos.X && pos.X < buttonAreas[0].Right &&
                                        buttonAreas[0].Top < pos.Y && pos.Y < buttonAreas[0].Bottom)
                                    {
                                        menuTarget = Target.None;
                                        transitionFrom = Target.Game;
                                        transitionTo = Target.Menu;
                                    }
                                    else if (buttonAreas[1].Left < pos.X && pos.X < buttonAreas[1].Right &&
                                        buttonAreas[1].Top < pos.Y && pos.Y < buttonAreas[1].Bottom)
                                    {
                                        menuTarget = Target.None;
                                        transitionFrom = Target.Game;
                                        transitionTo = Target.Map;
                                    }
                                    else if (buttonAreas[2].Left < pos.X && pos.X < buttonAreas[2].Right &&
                                        buttonAreas[2].Top < pos.Y && pos.Y < buttonAreas[2].Bottom)
                                    {
                                        // Buttons 2 and 3 both open the inventory through the game
                                        // object rather than through a screen transition here.
                                        Mob.Level.Game.ShowInventory();
                                    }
                                    else if (buttonAreas[3].Left < pos.X && pos.X < buttonAreas[3].Right &&
                                        buttonAreas[3].Top < pos.Y && pos.Y < buttonAreas[3].Bottom)
                                    {
                                        Mob.Level.Game.ShowInventory();
                                    }
                                    else if (buttonAreas[4].Left < pos.X && pos.X < buttonAreas[4].Right &&
                                        buttonAreas[4].Top < pos.Y && pos.Y < buttonAreas[4].Bottom)
                                    {
                                        // Tapping the button of the handler that is already active
                                        // turns it off. When slot 1 is empty and nothing is
                                        // active, both sides are null and the assignment changes
                                        // nothing.
                                        if (activeHandler == actionHandlers[1])
                                            activeHandler = null;
                                        else if (actionHandlers[1] != null)
                                        {
                                            // A handler becomes active only when the character has
                                            // at least its skill-point cost and the handler is
                                            // enabled. A disabled handler gets the summon-limit
                                            // message, which is checked before the low-SP message.
                                            if(Mob.Statistics.SkillPoints.Current >= actionHandlers[1].SkillPointCost && actionHandlers[1].IsEnabled)
                                                activeHandler = actionHandlers[1];
                                            else if(!actionHandlers[1].IsEnabled)
                                                DisplayMessage(new PopUpMenu.Message("You have the maximum\nnumber of summoned\nmonsters active."));
                                            else
                                                DisplayMessage(new PopUpMenu.Message("Your SP is low. It \nwill be restored when you\n advance a level, or when\nyou drink a blue elixir."));
                                        }
                                    }
                                    else if (buttonAreas[5].Left < pos.X && pos.X < buttonAreas[5].Right &&
                                        buttonAreas[5].Top < pos.Y && pos.Y < buttonAreas[5].Bottom)
                                    {
                                        // Same toggle and checks as button 4, applied to slot 2.
                                        if (activeHandler == actionHandlers[2])
                                            activeHandler = null;
                                        else if (actionHandlers[2] != null)
                                        {
                                            if(Mob.Statistics.SkillPoints.Current >= actionHandlers[2].SkillPointCost && actionHandlers[2].IsEnabled)
                                                activeHandler = actionHandlers[2];
                                            else if(!actionHandlers[2].IsEnabled)
                                                DisplayMessage(new PopUpMenu.Message("You have the maximum\nnumber of summoned\nmonsters active."));
                                            else
                                                DisplayMessage(new PopUpMenu.Message("Your SP is low. It \nwill be restored when you\n advance a level, or when\nyou drink a blue elixir."));
                                        }
                                    }
                                    else if (activeHandler != null && Mob.Energy.HasEnergy)
                                    {
                                        // Taps outside every button go to the active handler, but
                                        // only while the character has energy. If the handler is
                                        // disabled or does not accept the tap, it is marked for
                                        // closing; GetAction clears it later.
                                        if (!activeHandler.IsEnabled || !activeHandler.HandleGesture(gs, pos))
                                            closeActiveHandler = true;
                                    }
                                    break;

                                // On the map, only button 1, the same button that opened it,
                                // slides back to the game.
                                case Target.Map:
                                    if (buttonAreas[1].Left < pos.X && pos.X < buttonAreas[1].Right &&
                                        buttonAreas[1].Top < pos.Y && pos.Y < buttonAreas[1].Bottom)
                                    {
                                        menuTarget = Target.None;
                                        transitionFrom = Target.Map;
                                        transitionTo = Target.Game;
                                    }
                                    break;

                                // Stats closes on button 2 and inventory on button 0, each sliding
                                // back to the game.
                                case Target.Stats:
                                    if (buttonAreas[2].Left < pos.X && pos.X < buttonAreas[2].Right &&
                                        buttonAreas[2].Top < pos.Y && pos.Y < buttonAreas[2].Bottom)
                                    {
                                        menuTarget = Target.None;
                                        transitionFrom = Target.Stats;
                                        transitionTo = Target.Game;
                                    }
                                    break;

                                case Target.Inventory:
                                    if (buttonAreas[0].Left < pos.X && pos.X < buttonAreas[0].Right &&
                                        buttonAreas[0].Top < pos.Y && pos.Y < buttonAreas[0].Bottom)
                                    {
                                        menuTarget = Target.None;
                                        transitionFrom = Target.Inventory;
                                        transitionTo = Target.Game;
                                    }
                                    break;

                                // Button 2 returns to the game. Other taps are tested against the
                                // three stacked 128-high rows, which are 144 units apart, exactly
                                // as DrawMainMenu lays them out. With area.Y = 200 the rows span
                                // 208–336, 352–480 and 496–624.
                                case Target.Menu:
                                    if (!working)
                                    {
                                        if (buttonAreas[2].Left < pos.X && pos.X < buttonAreas[2].Right &&
                                            buttonAreas[2].Top < pos.Y && pos.Y < buttonAreas[2].Bottom)
                                        {
                                            menuTarget = Target.None;
                                            transitionFrom = Target.Menu;
                                            transitionTo = Target.Game;
                                        }
                                        else
                                        {
                                            int x = area.X + 10, y = area.Y + 8, w = area.Width - 20, h = 128;
                                            if (x < pos.X && x + w > pos.X)
                                            {
                                                if (y < pos.Y && y + h > pos.Y) // Quit
                                                {
                                                    // Each row only shows a confirmation pop-up; the
                                                    // save, restart or new-dungeon call runs later, from
                                                    // the pop-up's OnOkay callback.
                                                    var message = new PopUpMenu.Message("Save progress and quit?", true);
                                                    message.OnOkay += () =>
                                                    {
                                                        userCharacter.Level.Game.SaveAndQuit();
                                                    };
                                                    popup.DisplayMessage(message);
                                                }
                                                else if (y + (128 + 16) < pos.Y && y + h + (128 + 16) > pos.Y) // New
                                                {
                                                    var message = new PopUpMenu.Message("Restart game at level 1?", true);
                                                    message.OnOkay += () =>
                                                    {
                                                        userCharacter.Level.Game.NewCharacterAndDungeon();
                                                    };
                                                    popup.DisplayMessage(message);
                                                }
                                                else if (y + (128 + 16) + (128 + 16) < pos.Y && y + h + (128 + 16) + (128 + 16) > pos.Y) // New
                                                {
                                                    var message = new PopUpMenu.Message("Switch to new Dungeon?", true);
                                                    message.OnOkay += () =>
                                                    {
                                                        userCharacter.Level.Game.NewDungeon();
                                                    };
                                                    popup.DisplayMessage(message);
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                            break;
                    }
                }
            }

            // The character may lose skill points while a handler is active; the handler is then
            // marked for closing, and GetAction clears it.
            if (activeHandler != null)
            {
                if (activeHandler.SkillPointCost > Mob.Statistics.SkillPoints.Current)
                    closeActiveHandler = true;
            }

            // Now do UI updates to say where the touch should attach itself
            switch (menuTarget)
            {
                // While a transition is running the timer advances. After 0.5 s the destination
                // becomes the active screen and both endpoints reset to None.
                case Target.None:
                    transitionTimer += elapsed;
                    if (transitionTimer >= transitionMaxTime)
                    {
                        menuTarget = transitionTo;
                        transitionTo = Target.None;
                        transitionFrom = Target.None;
                        transitionTimer = 0f;
                    }
                    break;

                case Target.Game:
                    break;

                // Settled menu screens have no per-frame work.
                default:
                    return;
            }
        }

        /// <summary>
        /// Produces at most one action per call, and only in the game screen. A held touch moves or
        /// interacts toward one of the four neighbouring tiles; otherwise the active handler is
        /// asked for its action.
        /// </summary>
        public IGameAction GetAction()
        {
            if (popup.HasMessage)
                return null;
            bool continueMove = false;
            Vector2 offset = Vector2.Zero;
            // The offset from the centre of area gives the touch direction. A null touch leaves
            // continueMove false, so control goes to the handler branch.
            if (touchLocation != null)
            {
                offset = touchLocation.Value - new Vector2(area.Center.X, area.Center.Y);
                continueMove = true;
            }
            switch (menuTarget)
            {
                case Target.Game:
                    // Touch movement is used only when no handler is active and the touch lies
                    // within half the area's width and height of the centre. In every other case
                    // the handler branch below runs.
                    if (continueMove && activeHandler == null && 
                        Math.Abs(offset.X) <= (area.Width / 2) && Math.Abs(offset.Y) <= (area.Height / 2))
                    {
                        if (offset != Vector2.Zero)
                        {
                            int x, y;
                            // Touches within 32 units of the centre, about one tile, produce no
                            // action, so holding on the character does nothing.
                            if (offset.Length() < 32) // Centered
                                return null;
                            offset.Normalize();
                            // The dominant axis picks a single orthogonal neighbour. For example,
                            // an offset of (50, -20) has |x| > |y| and x > 0, so the target is
                            // TileX + 1 on the same row. A diagonal tie falls to the vertical
                            // branch.
                            if (Math.Abs(offset.X) > Math.Abs(offset.Y))
                            {
                                if (offset.X > 0)
                                    x = userCharacter.TileX + 1;
                                else x = userCharacter.TileX - 1;
                                y = userCharacter.TileY;
                            }
                            else
                            {
                                if (offset.Y > 0)
                                    y = userCharacter.TileY + 1;
                                else y = userCharacter.TileY - 1;
                                x = userCharacter.TileX;
                            }
                            // A free tile is one the character does not collide with and that has
                            // no object on it. Stepping onto the down position of the last floor
                            // enters the portal instead of moving.
                            if (!userCharacter.CollidesWith(userCharacter.Level.Tiles[x, y].Type) && userCharacter.Level.Tiles[x, y].Object == null)
                            {
                                if (userCharacter.Level.Depth == Level.MaxFloors - 1 &&
                                    userCharacter.Level.DownX == x && userCharacter.Level.DownY == y)
                                    return new EnterPortalAction(userCharacter, x, y);
                                return new MoveAction(userCharacter, x, y);
                            }
                            else
                            {
                                // A blocked target tile resolves in order: closed or locked door,
                                // then a monster, then an unopened chest. Anything else falls
                                // through to null.
                                if (userCharacter.Level.Tiles[x, y].Type == TileType.ClosedDoor || userCharacter.Level.Tiles[x, y].Type == TileType.LockedDoor)
                                    return new OpenDoorAction(userCharacter, userCharacter.Level.Tiles[x, y]);
                                else if (userCharacter.Level.Tiles[x, y].Object != null)
                                {
                                    PhysicalObject cObj = userCharacter.Level.Tiles[x, y].Object;
                                    if (cObj is Monster)
                                    {
                                        var mobMonster = cObj as Monster;
                                        // Monsters driven by the ally AI swap places with the
                                        // character; every other monster is attacked.
                                        if (mobMonster.Input != null && mobMonster.Input is SelsaVik.AI.AllyInput)
                                            return new SwitchPlacesAction(userCharacter, mobMonster);
                                        return new AttackAction(userCharacter, userCharacter.Level.Tiles[x, y].Object as Mobile);
                                    }
                                    else if (cObj is Chest && !(cObj as Chest).IsOpen)
                                        return new OpenChestAction(userCharacter, cObj as Chest, x, y);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A pending close takes precedence: this call clears the handler and the
                        // flag and returns null even if the handler had an action ready.
                        if (closeActiveHandler)
                        {
                            activeHandler = null;
                            closeActiveHandler = false;
                            return null;
                        }
                        if (activeHandler != null)
                        {
                            // The handler is single-use: it stays active until it yields an
                            // action, then it is cleared.
                            IGameAction result = activeHandler.GetAction();
                            if (result != null)
                                activeHandler = null;
                            return result;
                        }
                    }
                    break;

                default:
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Renders the level into levelTexture. It does nothing until SetMobile has supplied a
        /// character.
        /// </summary>
        private void Render(float elapsed)
        {
            if (userCharacter != null)
                userCharacter.Level.Draw(elapsed, spriteBatch, levelTexture);
        }

        /// <summary>
        /// Must run before Draw each frame. Draw only samples levelTexture, and this pass happens
        /// outside Draw's sprite batch.
        /// </summary>
        public void PreDraw(float elapsed)
        {
            Render(elapsed);
        }

        /// <summary>
        /// Draws everything in one sprite batch under viewportMatrix. The background is cleared
        /// only while a flash shows a non-black color.
        /// </summary>
        public void Draw(float elapsed, ref Matrix viewportMatrix, GameWrapper engine)
        {
            if (bgColor != Color.Black)
                spriteBatch.GraphicsDevice.Clear(bgColor);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, spriteBatch.GraphicsDevice.RasterizerState, null, viewportMatrix);

            float percentage = menuTarget == Target.Map ? 1f : 0f;
            switch (menuTarget)
            {
                case Target.None:
                    // During a transition both screens are drawn, the old one with 1 - p and the
                    // new one with p, where p is the elapsed fraction clamped to [0, 1]. At 0.25
                    // s, for example, p = 0.5, so both screens sit halfway along their slide.
                    percentage = MathHelper.Clamp(transitionTimer / transitionMaxTime, 0f, 1f);
                    DrawScreen(elapsed, spriteBatch, area, transitionFrom, 1f - percentage, engine);
                    DrawScreen(elapsed, spriteBatch, area, transitionTo, percentage, engine);
                    break;

                default:
                    DrawScreen(elapsed, spriteBatch, area, menuTarget, 1f, engine);
                    break;
            }
            // The pop-up is drawn last so it lies above both sliding screens.
            if (popup.HasMessage)
                popup.Draw(elapsed, spriteBatch);
            spriteBatch.End();
        }

        /// <summary>
        /// Offsets the screen by (1 - percentage) times its slide vector, so at percentage 1 it
        /// sits exactly on area.
        /// </summary>
        private void DrawScreen(float elapsed, SpriteBatch spriteBatch, Rectangle area, Target target, float percentage, GameWrapper engine)
        {
            int x = area.X, y = area.Y;
            switch (target)
            {
                case Target.Game:
                    // The game screen moves according to the other endpoint of the transition.
                    // When it is the outgoing screen, percentage is 1 - p and the offset is p
                    // times the vector. With the map coming in, the game moves down by p × 720
                    // while the map drops from p = 0 at -720.
                    Target other = transitionTo;
                    if (other == Target.None || other == Target.Game)
                        other = transitionFrom;
                    switch (other)
                    {
                        case Target.None:
                            // With no transition running, percentage is 1 and the offset is zero,
                            // so the settled game screen is drawn in place.
                            y = area.Y + (int)((1f - percentage) * downOffset.Y);
                            break;
                        case Target.Inventory:
                            x = area.X + (int)((1f - percentage) * leftOffset.X);
                            break;
                        case Target.Map:
                            y = area.Y + (int)((1f - percentage) * downOffset.Y);
                            break;
                        case Target.Stats:
                        case Target.Menu:
                            x = area.X + (int)((1f - percentage) * rightOffset.X);
                            break;
                    }
                    DrawGame(elapsed, spriteBatch, new Rectangle(x, y, area.Width, area.Height), engine);
                    break;

                case Target.Map:
                    // The map enters from above and the menu and stats from the left, opposite the
                    // directions the game screen leaves in.
                    y = area.Y + (int)((1f - percentage) * upOffset.Y);
                    DrawMap(elapsed, spriteBatch, new Rectangle(x, y, area.Width, area.Height));
                    break;

                case Target.Stats:
                    x = area.X + (int)((1f - percentage) * leftOffset.X);
                    DrawStats(elapsed, spriteBatch, new Rectangle(x, y, area.Width, area.Height));
                    break;

                case Target.Inventory:
                    x = area.X + (int)((1f - percentage) * rightOffset.X);
                    DrawInventory(elapsed, spriteBatch, new Rectangle(x, y, area.Width, area.Height));
                    break;

                case Target.Menu:
                    x = area.X + (int)((1f - percentage) * leftOffset.X);
                    DrawMainMenu(elapsed, spriteBatch, new Rectangle(x, y, area.Width, area.Height));
                    break;
            }
        }

        /// <summary>
        /// Lays out the buttons relative to the drawn rectangle rather than buttonAreas, so they
        /// slide with the screen. It draws the framed level texture stretched into the area, then
        /// the handler overlay and the skill buttons, and puts the character card in the
        /// bottom-left slot.
        /// </summary>
        private void DrawGame(float elapsed,SpriteBatch spriteBatch, Rectangle area, GameWrapper engine)
        {
            DrawMenuButton(elapsed, new Rectangle(area.Left, area.Top - 128 - 18, 128, 128));
            DrawMapButton(elapsed, new Rectangle(area.Left + 128 + 24, area.Top - 128 - 18, 128, 128));
            DrawItems(elapsed, new Rectangle(area.Left + 2 * (128 + 24), area.Top - 128 - 18, 128, 128), engine);

            // The frame extends 10 units beyond the play area on every side.
            MenuBox.Draw(elapsed, spriteBatch, new Rectangle(area.X - 10, area.Y - 10, area.Width + 20, area.Height + 20), Color.White, Color.Transparent);
            spriteBatch.Draw(levelTexture, area, Color.White);
            if (activeHandler != null)
                activeHandler.Draw(elapsed, spriteBatch, area);
            DrawHud(elapsed, spriteBatch, area);

            DrawNameClass(elapsed, new Rectangle(area.Left, area.Bottom + 18, 128, 128));
        }

        /// <summary>
        /// Full-screen map: each tile is an s by s square, with s the whole number of units per
        /// tile across the width.
        /// </summary>
        private void DrawMap(float elapsed, SpriteBatch spriteBatch, Rectangle area)
        {
            DrawEmpty(elapsed, new Rectangle(area.Left + 128 + 24, area.Top - 128 - 18, 128, 128), "Back");

            int s = area.Width / userCharacter.Level.Width;
            MenuBox.Draw(elapsed, spriteBatch, new Rectangle(area.X - 10, area.Y - 10, area.Width + 20, area.Height + 20), Color.White, Color.Transparent);
            spriteBatch.Draw(bit, area, Color.Black);
            // Centres the grid using whole tile steps. For example, with a 480 by 640 area and a
            // 60 by 50 level, s = 8, so x = (60 - 60) / 2 × 8 = 0 and y = (80 - 50) / 2 × 8 = 120.
            int x = ((area.Width / s) - userCharacter.Level.Width) / 2 * s, y = ((area.Height / s) - userCharacter.Level.Height) / 2 * s;
            for (int i = 0; i < userCharacter.Level.Width; ++i)
            {
                for (int j = 0; j < userCharacter.Level.Height; ++j)
                {
                    Color color = Color.Black;
                    bool visible = false;
                    // Only seen or known tiles are coloured; the character's tile is yellow.
                    // Walls, pits and any unlisted type stay black and are skipped, so the black
                    // backing shows through.
                    if (userCharacter.Level.Tiles[i, j].Seen || userCharacter.Level.Tiles[i, j].Known)
                    {
                        if (i == userCharacter.TileX && j == userCharacter.TileY)
                            color = Color.Yellow;
                        else
                        {
                            switch (userCharacter.Level.Tiles[i, j].Type)
                            {
                                case TileType.Floor: color = Color.DarkGray; break;
                                case TileType.Wall: color = Color.Black; break;
                                case TileType.OpenDoor: color = Color.DarkKhaki; break;
                                case TileType.ClosedDoor: color = Color.Tan; break;
                                case TileType.LockedDoor: color = Color.Tan; break;
                                case TileType.Lava: color = Color.Red; break;
                                case TileType.Water: color = Color.Blue; break;
                                case TileType.Pit: color = Color.Black; break;
                                case TileType.DownStairs: color = Color.Green; break;
                                case TileType.UpStairs: color = Color.Brown; break;
                            }
                        }
                        visible = color != Color.Black;
                        // Known but not seen tiles are drawn at half strength; multiplying a Color
                        // by 0.5 scales its alpha as well as its channels.
                        if (!userCharacter.Level.Tiles[i, j].Seen)
                            color *= 0.5f;
                    }
                    if (visible)
                        spriteBatch.Draw(bit, new Rectangle(area.Left + x + i * s, area.Top + y + j * s, s, s), color);
                }
            }
        }

        /// <summary>
        /// Frames and header boxes only; this screen has no content inside its panel.
        /// </summary>
        private void DrawStats(float elapsed, SpriteBatch spriteBatch, Rectangle area)
        {
            DrawEmpty(elapsed, new Rectangle(area.Left, area.Top - 128 - 18, 128 + 24 + 128, 128), "Info");
            DrawEmpty(elapsed, new Rectangle(area.Left + 2 * (128 + 24), area.Top - 128 - 18, 128, 128), "Back");
            MenuBox.Draw(elapsed, spriteBatch, new Rectangle(area.X - 10, area.Y - 10, area.Width + 20, area.Height + 20), Color.White, Color.Transparent);
        }

        /// <summary>
        /// The three rows drawn here (quit, new game, new dungeon) match the hit-test rows in
        /// Update's Menu case, 128 high with a 144-unit pitch.
        /// </summary>
        private void DrawMainMenu(float elapsed, SpriteBatch spriteBatch, Rectangle area)
        {
            DrawEmpty(elapsed, new Rectangle(area.Left, area.Top - 128 - 18, 128 + 24 + 128, 128), "VelraRia");
            DrawEmpty(elapsed, new Rectangle(area.Left + 2 * (128 + 24), area.Top - 128 - 18, 128, 128), "Back");
            MenuBox.Draw(elapsed, spriteBatch, new Rectangle(area.X - 10, area.Y - 10, area.Width + 20, area.Height + 20), Color.White, Color.Transparent);
            int x = area.X + 10, y = area.Y + 8, w = area.Width - 20, h = 128;

            MenuBox.Draw(elapsed, spriteBatch, new Rectangle(x, y, w, h), Color.White, Color.Transparent);
            string str = "Quit Game";
            Vector2 sz = lgFont.MeasureString(str);
            spriteBatch.DrawString(lgFont, str, new Vector2(x + w / 2 - sz.X / 2, y + h / 2 - sz.Y / 2), Color.White);


            y += 128 + 16;
            MenuBox.Draw(elapsed, spriteBatch, new Rectangle(x, y, w, h), Color.White, Color.Transparent);
            str = "New Game";
            sz = lgFont.MeasureString(str);
            spriteBatch.DrawString(lgFont, str, new Vector2(x + w / 2 - sz.X / 2, y + h / 2- sz.Y / 2), Color.White);

            y += 128 + 16;
            MenuBox.Draw(elapsed, spriteBatch, new Rectangle(x, y, w, h), Color.White, Color.Transparent);
            str = "New Dungeon";
            sz = lgFont.MeasureString(str);
            spriteBatch.DrawString(lgFont, str, new Vector2(x + w / 2 - sz.X / 2, y + h / 2 - sz.Y / 2), Color.White);
        }

        /// <summary>
        /// Placeholder grid of 7 rows by 2 columns, 64 high, starting 10 units above the area. The
        /// left column is numbered 0–6 and the right 7–13.
        /// </summary>
        private void DrawInventory(float elapsed, SpriteBatch spriteBatch, Rectangle area)
        {
            DrawEmpty(elapsed, new Rectangle(area.Left, area.Top - 128 - 18, 128, 128), "Back");
            DrawEmpty(elapsed, new Rectangle(area.Left + 128 + 24, area.Top - 128 - 18, 128 + 24 + 128, 128), "Info");
            MenuBox.Draw(elapsed, spriteBatch, new Rectangle(area.X - 10, area.Y - 10, area.Width + 20, area.Height + 20), Color.White, Color.Transparent);
            int x = area.X, y = area.Y - 10;
            for (int i = 0; i < 7; ++i)
            {
                DrawEmpty(elapsed, new Rectangle(x, y, area.Width / 2, 64), "Item #" + i);
                DrawEmpty(elapsed, new Rectangle(area.Width / 2 + x, y, area.Width / 2, 64), "Item #" + (7 + i));
                y += 64;
            }
        }

        /// <summary>
        /// Draws handler slots 1 and 2, which appear in button positions 4 and 5.
        /// </summary>
        private void DrawHud(float elapsed, SpriteBatch spriteBatch, Rectangle area)
        {
            for (int i = 1; i < 3; ++i)
            {
                DrawActionFactory(elapsed, area, i);
            }
        }

        /// <summary>
        /// Draws one handler button at buttonAreas[index + 3], shifted by an offset derived from
        /// the drawn area: ox = area.Left - 24 and oy = area.Bottom - 656. An empty slot shows its
        /// label and the placeholder sprite.
        /// </summary>
        private void DrawActionFactory(float elapsed, Rectangle area, int index)
        {
            int btnIndex = index + 3;
            int ox = area.Left - 24, oy = area.Bottom - 512 - 128 - 16;
            if (actionHandlers[index] != null && actionHandlers[index].Sprite != null)
            {
                DrawEmpty(elapsed, new Rectangle(buttonAreas[btnIndex].X + ox, buttonAreas[btnIndex].Y + oy, buttonAreas[btnIndex].Width, buttonAreas[btnIndex].Height), actionHandlers[index].Name);

                float opacity = 1f;
                bool lowpoints = actionHandlers[index].SkillPointCost > Mob.Statistics.SkillPoints.Current;
                bool active = actionHandlers[index].ActiveEffect;
                bool enabled = actionHandlers[index].IsEnabled;
                // The icon is dimmed to half when the handler costs more SP than the character
                // has, already has an active effect, or is disabled.
                if (lowpoints || active || !enabled)
                    opacity = 0.5f;
                spriteBatch.Draw(actionHandlers[index].Sprite.Texture,
                    new Rectangle(buttonAreas[btnIndex].X + buttonAreas[btnIndex].Width / 2 - actionHandlers[index].Sprite.Area.Width / 2 + ox,
                        buttonAreas[btnIndex].Y + buttonAreas[btnIndex].Width / 2 - actionHandlers[index].Sprite.Area.Height / 2 + oy,
                        actionHandlers[index].Sprite.Area.Width, actionHandlers[index].Sprite.Area.Height), actionHandlers[index].Sprite.Area, Color.White * opacity);
                // Only one status label is shown, chosen in order: max summons, active, SP low,
                // then the remaining count.
                if (!enabled)
                {
                    string str = "@ Max";
                    Vector2 sz = lgFont.MeasureString(str);
                    DrawShadowedString(lgFont, str, new Vector2(buttonAreas[btnIndex].Center.X - sz.X / 2 + ox, buttonAreas[btnIndex].Bottom - sz.Y - 20 + oy
                                    ), Color.DarkRed, spriteBatch);
                }
                else if (active)
                {
                    string str = "Active";
                    Vector2 sz = lgFont.MeasureString(str);
                    DrawShadowedString(lgFont, str, new Vector2(buttonAreas[btnIndex].Center.X - sz.X / 2 + ox, buttonAreas[btnIndex].Bottom - sz.Y - 20) + new Vector2(0, oy), Color.CornflowerBlue, spriteBatch);
                }
                else if (lowpoints)
                {
                    string str = "SP Low";
                    Vector2 sz = lgFont.MeasureString(str);
                    DrawShadowedString(lgFont, str, new Vector2(buttonAreas[btnIndex].Center.X - sz.X / 2 + ox, buttonAreas[btnIndex].Bottom - sz.Y - 20) + new Vector2(0, oy), Color.CornflowerBlue, spriteBatch);
                }
                else if (actionHandlers[index].Count != null)
                {
                    string str = "x" + actionHandlers[index].Count;
                    Vector2 sz = lgFont.MeasureString(str);
                    DrawShadowedString(lgFont, str, new Vector2(buttonAreas[btnIndex].Right - sz.X - 20 + ox, buttonAreas[btnIndex].Bottom - sz.Y - 20 + oy), Color.Gray, spriteBatch);
                }
            }
            else
            {
                string str = "";
                if (index == 0)
                    str = "";
                else if (index == 1)
                    str = "Spell";
                else if (index == 2)
                    str = "Misc";
                DrawEmpty(elapsed, new Rectangle(buttonAreas[btnIndex].X + ox, buttonAreas[btnIndex].Y + oy, buttonAreas[btnIndex].Width, buttonAreas[btnIndex].Height), str);
                // The placeholder icon is centred in the slot the same way as a handler sprite.
                // Both use the button's width for the vertical centre too, which matches because
                // buttons are square.
                spriteBatch.Draw(noneSprite.Texture,
                    new Rectangle(buttonAreas[btnIndex].X + buttonAreas[btnIndex].Width / 2 - noneSprite.Area.Width / 2 + ox,
                        buttonAreas[btnIndex].Y + buttonAreas[btnIndex].Width / 2 - noneSprite.Area.Height / 2 + oy,
                        noneSprite.Area.Width, noneSprite.Area.Height), noneSprite.Area, Color.White);
            }
        }

        private void DrawMenuButton(float elapsed, Rectangle area)
        {
            MenuBox.Draw(elapsed, spriteBatch, area, Color.White, Color.Black);
            Vector2 sz;
            string str = "Menu";
            sz = lgFont.MeasureString(str);
            DrawShadowedString(lgFont, str, new Vector2(area.Left + area.Width / 2 - sz.X / 2, area.Top + 20), Color.White, spriteBatch);
        }

        /// <summary>
        /// Besides the dungeon and floor labels, this draws a minimap at one unit per tile. It is
        /// centred horizontally and its bottom sits 28 units above the button's bottom (-128 +
        /// 100); a 50-tile-high level starts at Bottom - 78.
        /// </summary>
        private void DrawMapButton(float elapsed, Rectangle area)
        {
            MenuBox.Draw(elapsed, spriteBatch, area, Color.White, Color.Black);
            Vector2 sz;
            string str = "Dungeon " + Mob.Level.Game.DungeonRank;
            sz = smFont.MeasureString(str);
            DrawShadowedString(smFont, str, new Vector2(area.Left + area.Width / 2 - sz.X / 2, area.Top + 16), Color.White, spriteBatch);
            str = "Floor " + (Mob.Level.Depth + 1);
            sz = smFont.MeasureString(str);
            DrawShadowedString(smFont, str, new Vector2(area.Left + area.Width / 2 - sz.X / 2, area.Bottom - 10 - sz.Y * 2), Color.White, spriteBatch);

            if (Mob.Level.IsClear)
            {
                str = "(Cleared)";
                sz = smFont.MeasureString(str);
                DrawShadowedString(smFont, str, new Vector2(area.Left + area.Width / 2 - sz.X / 2, area.Bottom - 10 - sz.Y), Color.White, spriteBatch);
            }
            // Draw..
            for (int i = 0; i < userCharacter.Level.Width; ++i)
            {
                for (int j = 0; j < userCharacter.Level.Height; ++j)
                {
                    bool visible = false;
                    Color color = Color.Black;
                    // Uses the same seen/known colouring and half-strength rule as DrawMap.
                    if (userCharacter.Level.Tiles[i, j].Seen || userCharacter.Level.Tiles[i, j].Known)
                    {
                        if (i == userCharacter.TileX && j == userCharacter.TileY)
                            color = Color.Yellow;
                        else
                        {
                            switch (userCharacter.Level.Tiles[i, j].Type)
                            {
                                case TileType.Floor: color = Color.DarkGray; break;
                                case TileType.Wall: color = Color.Black; break;
                                case TileType.OpenDoor: color = Color.DarkKhaki; break;
                                case TileType.ClosedDoor: color = Color.Tan; break;
                                case TileType.LockedDoor: color = Color.Tan; break;
                                case TileType.Lava: color = Color.Red; break;
                                case TileType.Water: color = Color.Blue; break;
                                case TileType.Pit: color = Color.Black; break;
                                case TileType.DownStairs: color = Color.Green; break;
                                case TileType.UpStairs: color = Color.Brown; break;
                            }
                        }
                        visible = color != Color.Black;
                        if (!userCharacter.Level.Tiles[i, j].Seen)
                            color *= 0.5f;
                    }
                    if (visible)
                        spriteBatch.Draw(bit, new Rectangle(area.Center.X - userCharacter.Level.Width / 2 + i, area.Bottom - userCharacter.Level.Height - 128 + 100 + j,
                            1, 1), color);
                }
            }
        }

        /// <summary>
        /// Draws a framed box with its label centred horizontally, 20 units below the top.
        /// </summary>
        private void DrawEmpty(float elapsed, Rectangle area, string str)
        {
            MenuBox.Draw(elapsed, spriteBatch, area, Color.White, Color.Black);

            float y = 20;
            Vector2 titleSz = lgFont.MeasureString(str);
            DrawShadowedString(lgFont, str, new Vector2(area.Left + area.Width / 2 - titleSz.X / 2, area.Top + y), Color.White, spriteBatch);
            y += titleSz.Y;
        }

        /// <summary>
        /// Character card: title, level and class text, the animated default sprite near the
        /// lower-left corner, and three stacked bars for HP, SP and XP, drawn 16 units apart.
        /// </summary>
        private void DrawNameClass(float elapsed, Rectangle area)
        {
            MenuBox.Draw(elapsed, spriteBatch, area, Color.White, Color.Black);

            float y = 20;
            Vector2 titleSz;
            string str = "HERO";
            titleSz = lgFont.MeasureString(str);
            DrawShadowedString(lgFont, str, new Vector2(area.Left + area.Width / 2 - titleSz.X / 2, area.Top + y), Color.White, spriteBatch);
            y += titleSz.Y;
            str = "Level " + userCharacter.Statistics.Level;
            titleSz = smFont.MeasureString(str);
            DrawShadowedString(smFont, str, new Vector2(area.Left + area.Width / 2 - titleSz.X / 2, area.Top + y), Color.LimeGreen, spriteBatch);
            y += titleSz.Y;
            str = "Adventurer";
            titleSz = smFont.MeasureString(str);
            DrawShadowedString(smFont, str, new Vector2(area.Left + area.Width / 2 - titleSz.X / 2, area.Top + y), Color.LimeGreen, spriteBatch);
            y += titleSz.Y;

            // Restarting the default sprite every frame is passed true, as in SetMobile, before
            // the player draws it.
            hudSpritePlayer.PlaySprite(Mob.DefaultSprite, true);
            Vector2 loc = new Vector2(area.Left + 16 + hudSpritePlayer.Sprite.Area.Width/2, area.Bottom - 16 - hudSpritePlayer.Sprite.Area.Height/4);
            hudSpritePlayer.Draw(elapsed, spriteBatch, loc, SpriteEffects.None, Color.White);


            // Each bar is a three-slice: a 6-wide left cap from source x 0–6 at +32, a 20-wide
            // middle slice stretched to 52 at +38, and a 6-wide right cap from x 26–32 at +90,
            // relative to centre - 48.
            titleSz = new Vector2(area.Left + area.Width / 2 - 6 * 8, area.Top + y);
            spriteBatch.Draw(progressTexture, new Rectangle((int)titleSz.X + 4 * 8, (int)titleSz.Y, 6, 32), new Rectangle(0, 0, 6, 32), Color.White);
            spriteBatch.Draw(progressTexture, new Rectangle((int)titleSz.X + 38, (int)titleSz.Y, 52, 32), new Rectangle(6, 0, 20, 32), Color.White);
            spriteBatch.Draw(progressTexture, new Rectangle((int)titleSz.X + 90, (int)titleSz.Y, 6, 32), new Rectangle(26, 0, 6, 32), Color.White);
            // The dark 52-unit track is drawn first, then the bright fill scaled by Current / Max
            // and truncated. For example, HP 30 of 40 gives 0.75 × 52 = 39 units.
            spriteBatch.Draw(bit, new Rectangle((int)titleSz.X + 38, (int)titleSz.Y + 14, 52, 4), null, Color.DarkRed);
            float hppScale = (float)userCharacter.Statistics.HitPoints.Current / (float)userCharacter.Statistics.HitPoints.Max;
            spriteBatch.Draw(bit, new Rectangle((int)titleSz.X + 38, (int)titleSz.Y + 14, (int)(52 * hppScale), 4), null, new Color(255, 96, 96));

            y += 16;
            titleSz = new Vector2(area.Left + area.Width / 2 - 6 * 8, area.Top + y);
            spriteBatch.Draw(progressTexture, new Rectangle((int)titleSz.X + 4 * 8, (int)titleSz.Y, 6, 32), new Rectangle(0, 0, 6, 32), Color.White);
            spriteBatch.Draw(progressTexture, new Rectangle((int)titleSz.X + 38, (int)titleSz.Y, 52, 32), new Rectangle(6, 0, 20, 32), Color.White);
            spriteBatch.Draw(progressTexture, new Rectangle((int)titleSz.X + 90, (int)titleSz.Y, 6, 32), new Rectangle(26, 0, 6, 32), Color.White);
            spriteBatch.Draw(bit, new Rectangle((int)titleSz.X + 38, (int)titleSz.Y + 14, 52, 4), null, Color.DarkBlue);
            hppScale = (float)userCharacter.Statistics.SkillPoints.Current / (float)userCharacter.Statistics.SkillPoints.Max;
            spriteBatch.Draw(bit, new Rectangle((int)titleSz.X + 38, (int)titleSz.Y + 14, (int)(52 * hppScale), 4), null, Color.CornflowerBlue);

            y += 16;
            titleSz = new Vector2(area.Left + area.Width / 2 - 6 * 8, area.Top + y);
            spriteBatch.Draw(progressTexture, new Rectangle((int)titleSz.X + 4 * 8, (int)titleSz.Y, 6, 32), new Rectangle(0, 0, 6, 32), Color.White);
            spriteBatch.Draw(progressTexture, new Rectangle((int)titleSz.X + 38, (int)titleSz.Y, 52, 32), new Rectangle(6, 0, 20, 32), Color.White);
            spriteBatch.Draw(progressTexture, new Rectangle((int)titleSz.X + 90, (int)titleSz.Y, 6, 32), new Rectangle(26, 0, 6, 32), Color.White);
            spriteBatch.Draw(bit, new Rectangle((int)titleSz.X + 38, (int)titleSz.Y + 14, 52, 4), null, Color.DarkGreen);
            hppScale = (float)userCharacter.Statistics.ExperiencePoints.Current / (float)userCharacter.Statistics.ExperiencePoints.Max;
            spriteBatch.Draw(bit, new Rectangle((int)titleSz.X + 38, (int)titleSz.Y + 14, (int)(52 * hppScale), 4), null, Color.LightGreen);

            y += 16;
        }

        /// <summary>
        /// Item indicators: the map and key icons are drawn at full color when the level has them,
        /// and dimmed to gray (64, 64, 64) when it does not.
        /// </summary>
        private void DrawItems(float elapsed, Rectangle area, GameWrapper engine)
        {
            MenuBox.Draw(elapsed, spriteBatch, area, Color.White, Color.Black);

            float y = 20;
            Vector2 titleSz;
            string str = "ITEMS";
            titleSz = lgFont.MeasureString(str);
            DrawShadowedString(lgFont, str, new Vector2(area.Left + 16, area.Top + y), Color.White, spriteBatch);
            y += titleSz.Y + 8;
            spriteBatch.Draw(engine.ObjectContentLoader.Map.Texture, new Rectangle(area.Left + 16, (int)(area.Top + y), engine.ObjectContentLoader.Map.Area.Width, engine.ObjectContentLoader.Map.Area.Height),
                engine.ObjectContentLoader.Map.Area, userCharacter.Level.HasMap ? Color.White : new Color(64, 64, 64));
            y += engine.ObjectContentLoader.Map.Area.Height;
            spriteBatch.Draw(engine.ObjectContentLoader.Key.Texture, new Rectangle(area.Left + 16, (int)(area.Top + y), engine.ObjectContentLoader.Key.Area.Width, engine.ObjectContentLoader.Key.Area.Height),
                engine.ObjectContentLoader.Key.Area, userCharacter.Level.HasKey ? Color.White : new Color(64, 64, 64));
        }

        /// <summary>
        /// Truncates the position to whole units and draws the string once in the given color.
        /// </summary>
        private void DrawShadowedString(SpriteFont font, string value, Vector2 position, Color color, SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(font, value, new Vector2((int)position.X, (int)position.Y), color);
        }
    }
}
