using System.Collections.ObjectModel;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Util;
using MiveNix.Animation;

namespace MiveNix.Screens
{
    /// <summary>
    /// Keeps the logical screen stack as an ordered list of commands, bottom first. The last entry
    /// is the top screen, and the overlay screen is kept outside the list.
    /// </summary>
    public class ScreenManager : GameEngineComponent
    {
        Screen _overlayScreen;
        Screen _focusScreen;
        private enum ScreenCommandType
        {
            Draw,
            TransitionIn,
            TransitionOut,
            ReplaceIn,
            ReplaceOut
        }
        private struct ScreenCommand
        {
            internal ScreenCommandType CommandType;
            internal Screen Screen;
            internal ScreenTransition ScreenTransition;
            public ScreenCommand(ScreenCommandType commandType, Screen screen, ScreenTransition transition)
            {
                this.CommandType = commandType;
                this.Screen = screen;
                this.ScreenTransition = transition;
            }
        }
        /// <summary>
        /// Update and Draw walk a snapshot taken with Open, so screens may add or remove screens
        /// during their own Update without breaking the iteration.
        /// </summary>
        private CopyOnWriteCollection<ScreenCommand> _screenCommands = new CopyOnWriteCollection<ScreenCommand>();

        public ScreenManager(GameEngine game)
            : base(game)
        {
            game.Services.AddService(typeof(ScreenManager), this);
            ClockManager = new ClockManager(game);
            SurfaceCache = new SurfaceCache(game);
        }

        public Screen CurrentScreen
        {
            get
            {
                // We want to have the screen that is on top of the logical screen stack.
                return _screenCommands.Last().Screen;
            }
        }

        /// <summary>
        /// Sets a new screen as being the current screen, using a transition if one is given.
        /// </summary>
        /// <param name="screen">The screen to set as the current screen.</param>
        /// <param name="transition">The transition to use as the new screen is set to due - may be null in which case
        /// no transition is used.</param>
        public void AddScreen(Screen screen, ScreenTransition transition)
        {
            if (screen.IsActive)
                throw new ArgumentException("screen is already Active");
            if (!ReferenceEquals(screen.ScreenManager, this))
                throw new ArgumentException("screen was not created with this screen manager");

            if (transition == null)
            {
                _screenCommands.Add(new ScreenCommand(ScreenCommandType.Draw, screen, null));
                // An immediate add updates once with a zero time, so the screen has valid state
                // before its first Draw in the same frame.
                screen.Update(new GameEngineTime());
            }
            else
            {
                transition.Begin();
                screen.IsTransitioning = true;
                _screenCommands.Add(new ScreenCommand(ScreenCommandType.TransitionIn, screen, transition));
            }
            screen.IsActive = true;

            // A screen that does not capture focus leaves focus with whichever screen holds it
            // now.
            if (screen.CapturesFocus)
                FocusScreen = screen;
        }

        /// <summary>
        /// Removes a screen, optionally with a transition to reveal the next screen.
        /// </summary>
        /// <param name="screen">The screen to remove</param>
        /// <param name="transition">The transition to use as the screen is removed, may be null in which case
        /// no transition is used.</param>
        public void RemoveScreen(Screen screen, ScreenTransition transition)
        {
            if (!screen.IsActive)
                throw new ArgumentException("screen is not currently Active");
            if (!ReferenceEquals(screen.ScreenManager, this))
                throw new ArgumentException("screen was not created with this screen manager");

            // Focus is restored after the list changes. For an immediate removal Find then returns
            // -1, and the search starts from the top of the remaining stack.
            int screenCommandIndex = Find(screen);

            if (transition == null)
            {
                screen.IsActive = false;
                _screenCommands.RemoveAt(screenCommandIndex);
            }
            else
            {
                transition.Begin();
                screen.IsTransitioning = true;
                _screenCommands[screenCommandIndex] = new ScreenCommand(ScreenCommandType.TransitionOut, screen, transition);
            }

            RestoreFocus(screen);
        }

        /// <summary>
        /// Removes the screen, optionally with a transition to reveal the next screen below it, and simultaneously
        /// pushes a new screen to the top of the logical screen stack.
        /// </summary>
        /// <param name="oldScreen">The screen after which to add newScreen.</param>
        /// <param name="newScreen">The screen to add.</param>
        /// <param name="transition">The transition to use as the screen is added and removed. May be null in which
        /// case no transitions are used.</param>
        public void ReplaceScreen(Screen oldScreen, Screen newScreen, ScreenTransition transition)
        {
            if (newScreen.IsActive)
                throw new ArgumentException("newScreen is already Active");
            if (!oldScreen.IsActive)
                throw new ArgumentException("oldScreen is not currently Active");
            if (!ReferenceEquals(newScreen.ScreenManager, this))
                throw new ArgumentException("newScreen was not created with this screen manager");
            if (!ReferenceEquals(oldScreen.ScreenManager, this))
                throw new ArgumentException("oldScreen was not created with this screen manager");

            // The new screen takes the old screen's slot, not the top of the stack, so screens
            // above the old one stay above it.
            int screenCommandIndex = Find(oldScreen);

            if (transition == null)
            {
                oldScreen.IsActive = false;
                newScreen.IsActive = true;
                _screenCommands[screenCommandIndex] = new ScreenCommand(ScreenCommandType.Draw, newScreen, null);
                newScreen.Update(new GameEngineTime());
            }
            else
            {
                newScreen.IsActive = true;
                transition.Begin();
                oldScreen.IsTransitioning = true;
                newScreen.IsTransitioning = true;
                _screenCommands[screenCommandIndex] = new ScreenCommand(ScreenCommandType.ReplaceOut, oldScreen, transition);
                // During a transitioned replace both screens stay in the list. ReplaceOut sits
                // directly below ReplaceIn until RemoveCompletedTransitions drops the old screen.
                _screenCommands.Insert(screenCommandIndex + 1, new ScreenCommand(ScreenCommandType.ReplaceIn, newScreen, transition));
            }

            int focusScreenCommandIndex = -1;

            if (FocusScreen != null)
                focusScreenCommandIndex = Find(FocusScreen);

            // The new screen takes focus only if the current focus screen is at or below the
            // replaced slot. -1 means no focus screen, so the check passes. A focus screen higher
            // up keeps focus.
            if (newScreen.CapturesFocus && focusScreenCommandIndex <= screenCommandIndex)
            {
                FocusScreen = newScreen;
            }
            else if (!newScreen.CapturesFocus)
                RestoreFocus(oldScreen);
        }
        
        public Screen OverlayScreen
        {
            get { return _overlayScreen; }
            set
            {
                if (_overlayScreen != null)
                {
                    // Notify the old overlay screen we lost focus.
                    _overlayScreen.HasFocus = false;
                    // Temporarily disable the old overlay screen so it doesn't update until the focus
                    // goes back to it.
                    _overlayScreen.IsActive = false;
                }
                _overlayScreen = value;
                if (_overlayScreen != null)
                {
                    // Notify the new overlay screen about its new focus status, and enable it so it
                    // can update as soon as it's added.
                    _overlayScreen.HasFocus = true;
                    _overlayScreen.IsActive = true;
                }
            }
        }

        /// <summary>
        /// Only acts when the removed screen held focus. Focus moves to the nearest capturing
        /// screen below it. If none exists, FocusScreen keeps the removed screen.
        /// </summary>
        private void RestoreFocus(Screen oldScreen)
        {
            if (FocusScreen == oldScreen)
            {
                int index = Find(oldScreen);
                if (index == -1)
                    index = _screenCommands.Count;
                // Counts down from just below the given index, so the removed screen itself is
                // never chosen again.
                for (int i = index - 1; i >= 0; i--)
                {
                    if (_screenCommands[i].Screen.CapturesFocus)
                    {
                        FocusScreen = _screenCommands[i].Screen;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the index of a screen in the screen list, or -1 if the screen is not in the screen list.
        /// </summary>
        private int Find(Screen screen)
        {
            for (int i = 0, count = _screenCommands.Count; i < count; i++)
            {
                if (_screenCommands[i].Screen == screen)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Called from ScreenTransition.Complete. It walks backwards so that RemoveAt does not
        /// shift entries not yet visited.
        /// </summary>
        internal void RemoveCompletedTransitions()
        {
            // Remove screens which are transitioning out and are complete.
            for (int i = _screenCommands.Count - 1; i >= 0; i--)
            {
                ScreenCommand screenCommand = _screenCommands[i];
                ScreenTransition screenTransition = screenCommand.ScreenTransition;
                Screen screen = screenCommand.Screen;
                if (screenTransition != null && screenTransition.IsComplete)
                {
                    switch (screenCommand.CommandType)
                    {
                        case ScreenCommandType.TransitionIn:
                        case ScreenCommandType.ReplaceIn:
                            screen.IsTransitioning = false;
                            _screenCommands[i] = new ScreenCommand(ScreenCommandType.Draw, screen, null);
                            // A finished incoming screen gets a zero-time update, as on an
                            // immediate add, so it is ready to draw as a plain Draw entry.
                            screen.Update(new GameEngineTime());
                            break;
                        case ScreenCommandType.TransitionOut:
                        case ScreenCommandType.ReplaceOut:
                            screen.IsTransitioning = false;
                            screen.IsActive = false;
                            _screenCommands.RemoveAt(i);
                            break;
                    }
                }
            }
        }

        public void OnClientSizeChanged()
        {
            ReadOnlyCollection<ScreenCommand> activeScreenCommands = _screenCommands.Open();
            for (int i = 0, count = activeScreenCommands.Count; i < count; i++) activeScreenCommands[i].Screen.OnClientSizeChanged();
            _screenCommands.Close();

            if (OverlayScreen != null)
                OverlayScreen.OnClientSizeChanged();
        }

        public void OnPhoneActivated()
        {
            ReadOnlyCollection<ScreenCommand> activeScreenCommands = _screenCommands.Open();
            for (int i = 0, count = activeScreenCommands.Count; i < count; i++) activeScreenCommands[i].Screen.OnPhoneActivated();
            _screenCommands.Close();

            if (OverlayScreen != null)
                OverlayScreen.OnPhoneActivated();
        }

        public void OnPhoneDeactivated()
        {
            ReadOnlyCollection<ScreenCommand> activeScreenCommands = _screenCommands.Open();
            for (int i = 0, count = activeScreenCommands.Count; i < count; i++) activeScreenCommands[i].Screen.OnPhoneDeactivated();
            _screenCommands.Close();

            if (OverlayScreen != null)
                OverlayScreen.OnPhoneDeactivated();
        }

        public void OnPhoneClosing()
        {
            ReadOnlyCollection<ScreenCommand> activeScreenCommands = _screenCommands.Open();
            for (int i = 0, count = activeScreenCommands.Count; i < count; i++) activeScreenCommands[i].Screen.OnPhoneClosing();
            _screenCommands.Close();

            if (OverlayScreen != null)
                OverlayScreen.OnPhoneClosing();
        }

        public override void Update(GameEngineTime gameTime)
        {
            ClockManager.Update(gameTime);

            ReadOnlyCollection<ScreenCommand> activeScreenCommands = _screenCommands.Open();
            
            for (int i = 0, count = activeScreenCommands.Count; i < count; i++ ) activeScreenCommands[i].Screen.Update(gameTime);
            
            _screenCommands.Close();

            if (OverlayScreen != null)
                OverlayScreen.Update(gameTime);
        }

        public override void Draw(GameEngineTime gameTime)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            ReadOnlyCollection<ScreenCommand> activeScreenCommands = _screenCommands.Open();
            RenderTarget2D finalTarget = null;

            // Drawing goes to an off-screen target only when a transition is pending or a screen
            // asks for composition. Otherwise screens draw straight to the backbuffer with a null
            // target.
            if (IsCompositionNeeded())
            {
                finalTarget = GetRenderTexture(device);
                // Pending batched draws are flushed before the render target changes, so they land
                // on the target they were queued for.
                DrawingContext.Flush();
                device.SetRenderTarget(finalTarget);
            }

            DrawingContext.Open();

            for (int i = 0, count = activeScreenCommands.Count; i < count; i++)
            {
                ScreenCommand screenCommand = activeScreenCommands[i];
                Screen screen = screenCommand.Screen;

                switch (screenCommand.CommandType)
                {
                    case ScreenCommandType.Draw:
                        // Each screen may return a different target, and that result is passed on
                        // to the next screen and to the overlay.
                        finalTarget = screen.Draw(finalTarget, gameTime);
                        break;
                    default:
                        // Transition commands are still queued by AddScreen, RemoveScreen and
                        // ReplaceScreen. Until a transition completes, its screen is drawn as a
                        // plain Draw entry.
                        finalTarget = screen.Draw(finalTarget, gameTime);
                        break;
                }
            }
            _screenCommands.Close();

            if (OverlayScreen != null)
                OverlayScreen.Draw(finalTarget, gameTime);

            if (finalTarget != null)
            {
                DrawingContext.Flush();
                device.SetRenderTarget(null);
                Frame resultFrame = new Frame(finalTarget, Vector2.Zero, SpriteEffects.None);
                Matrix identity = Matrix.Identity;
                // The composed image is copied to the backbuffer at the origin with an identity
                // transform, then the target goes back to the cache.
                DrawingContext.Draw(ref resultFrame, Color.White, ref identity);
                DrawingContext.Flush();

                SurfaceCache.Release(finalTarget);
            }

            DrawingContext.Close(); 
        }

        private bool IsCompositionNeeded()
        {
            for (int i = 0; i < _screenCommands.Count; i++)
            {
                ScreenCommand screenCommand = _screenCommands[i];

                if (screenCommand.CommandType != ScreenCommandType.Draw)
                    return true;

                if(screenCommand.Screen.IsCompositionNeeded())
                    return true;
            }

            return false;
        }

        #region Surface Cache

        internal RenderTarget2D GetRenderTexture(GraphicsDevice device)
        {
            // To avoid antialiasing, the format needs to be the same as the backbuffer format, so we have to use this strange 
            // indirection to get the exact format back, since it is a hardware dependent property.
            return SurfaceCache.AcquireRenderTarget(
                                        device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight, device.PresentationParameters.BackBufferFormat);
        }

        #endregion

        public Screen FocusScreen
        {
            get
            {
                return _focusScreen;
            }
            set
            {
                // Setting the same screen again does nothing. Assigning null throws, because
                // HasFocus is set on the new value.
                if (value != _focusScreen)
                {
                    if (_focusScreen != null)
                        _focusScreen.HasFocus = false;
                    _focusScreen = value;
                    _focusScreen.HasFocus = true;
                }
            }
        }

        public ISurfaceCache SurfaceCache { get; private set; }

        public ClockManager ClockManager { get; private set; }

        public DrawingContext DrawingContext { get { return Game.SpacialManager.DrawingContext; } }
    }
}
