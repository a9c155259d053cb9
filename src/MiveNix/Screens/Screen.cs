using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Animation;
using MiveNix.Entities;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Physics;
using MiveNix.Util;
using MiveNix.Core;

namespace MiveNix.Screens
{
	/// <summary>
	/// Event arguments for ExitRequested on a Screen
	/// 
	/// This can be useful for preloading the requested screen on a background thread.
	/// For example:
	/// 
	/// public class CoolScreen : Screen
	/// {
	///		protected override void OnExitRequested(ExitRequestEventsArgs args)
	///		{
	///			// Only need to preload some kind of screen
	///			if (args.ExitRequestType == ExitRequestType.Screen)
	///			{
	///				// Is the given screen something we need to preload
	///				if (args.Screen is WatchACoolVideoScreen)
	///				{
	///					WatchACoolVideoScreen coolVideoScreen = (WatchACoolVideoScreen)args.Screen;
	///					coolVideoScreen.PreLoadOnBackgroundThread();
	///				}
	///			}
	///			
	///			// Call into the base now that things are ready to go
	///			base.OnExitRequested(args);
	///		}
	/// }
	/// </summary>
	public class ExitRequestEventArgs
		: EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MiveNix.Screens.ExitRequestEventArgs"/> class.
		/// </summary>
		/// <param name='type'>
		/// Type of exit that is being requested
		/// </param>
		public ExitRequestEventArgs (ExitRequestType type)
		{
			// A screen exit must carry its target screen, so this overload refuses the Screen
			// type.
			if (type == ExitRequestType.Screen)
			{
				throw new InvalidOperationException ("Use constructor that takes a screen instead.");
			}

			ExitRequestType = type;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MiveNix.Screens.ExitRequestEventArgs"/> class.
		/// </summary>
		/// <param name='screen'>
		/// Screen that was requested as the exit screen, must not be null.
		/// </param>
		public ExitRequestEventArgs (Screen screen)
		{
			if (ReferenceEquals (screen, null))
			{
				throw new ArgumentNullException ("screen");
			}

			ExitRequestType = ExitRequestType.Screen;
			Screen = screen;
		}

		/// <summary>	Gets or sets the type of the exit request. </summary>
		/// <value> The type of the exit request. </value>
		public ExitRequestType ExitRequestType { get; private set; }

		/// <summary>	Gets the screen. </summary>
		/// <value> The screen. </value>
		public Screen Screen { get; private set; }
	}


	/// <summary>	Screen class, base for all screens. </summary>
	public abstract class Screen
	{
		/// <summary>	Occurs when exit requested. </summary>
		public event EventHandler<ExitRequestEventArgs> ExitRequested;

		private bool _isActive, _hasFocus, _hasRequestedExit;
		
		private readonly List<CameraManager> _activeCameraManagers = new List<CameraManager> ();

		private readonly List<ScreenLayer> _layers = new List<ScreenLayer> ();

		private readonly List<Func<GameEngineTime, bool>> _updateCallbacks = new List<Func<Core.GameEngineTime, bool>> ();

		private readonly List<SequenceProcessor> _executingSequenceProcessors = new List<SequenceProcessor>();

		/// <summary>	Initializes a new instance of the <see cref="MiveNix.Screens.Screen"/> class. </summary>
		/// <param name="manager"> The manager. </param>
		public Screen (ScreenManager manager)
		{
			// A scale of 1 means Update skips rescaling the frame time.
			ElapsedTimeScale = 1f;

			CapturesFocus = true;
			ScreenManager = manager;
			
			// IsPhysicsEnabled is virtual and is read here inside the base constructor. An
			// override runs before the derived constructor body, so it must not depend on derived
			// fields.
			if (IsPhysicsEnabled)
			{
				PhysicsManager = new PhysicsManager (this);
			}

			EntityManager = new EntityManager(this);
			ClockManager = new ClockManager(manager.Game);

			BindingManager = new BindingManager ();

			Content = new ContentManager(manager.Game.Content.ServiceProvider, manager.Game.Content.RootDirectory);

			// The overlay is added first. AddLayer inserts at index 0, so every layer added later
			// sits before it and the overlay stays last in draw and update order.
			OverlayLayer = AddLayer(CameraManager.CreateOverlay(manager.Game.GraphicsDevice.PresentationParameters));
		}

		/// <summary> Executes the given sequence of operations in this screen context. When the operations are complete
		/// 	they are automatically destroyed and will not execute again. </summary>
		/// <param name="sequence"> The sequence of operations to execute. </param>
		public void ExecuteSequence(IEnumerable<IOperation> sequence)
		{
			// The processor starts on the next Update, not here. Its context is this screen, which
			// is what Action<T> ops receive.
			SequenceProcessor processor = new SequenceProcessor(sequence);
			processor.Context = this;

			_executingSequenceProcessors.Add(processor);
		}

		/// <summary>	Allows the screen to determine whether it wants the Physics Manager active and Box2d running</summary>
		///
		/// <value> true if this object is physics enabled, false if it is not. </value>
		public virtual bool IsPhysicsEnabled
		{
			get
			{
				return true;
			}
		}

		/// <summary>	Updates the screen and all its layers - internal use only </summary>
		/// <param name="time"> Time reference </param>
		internal void Update(GameEngineTime time)
		{
			// Binding manager sync must be done, even when paused
			BindingManager.Update();

			// Check for time scale
			if (ElapsedTimeScale != 1f)
			{
				// The scaled time overwrites the caller's time object. With a scale of 0.5, a 16
				// ms frame becomes 8 ms for everything below, including callbacks and sequences.
				time.ElapsedGameTime = TimeSpan.FromSeconds(time.ElapsedGameTime.TotalSeconds * ElapsedTimeScale);
			}

			// Touch is routed only when focused and not transitioning. Pausing does not block
			// input.
			if (HasFocus && !IsTransitioning)
			{
				ProcessTouch();
			}

			if (HasFocus && !IsPaused)
			{
				ClockManager.Update (time);

				if (PhysicsManager != null)
				{
					PhysicsManager.Update (time);
				}

				EntityManager.Update (time);
			}

			// Check the update callbacks
			for (int i = 0; i < _updateCallbacks.Count; i++)
			{
				Func<GameEngineTime, bool> updateCallback = _updateCallbacks[i];

				// Returning true is our remove signal
				if (updateCallback(time))
				{
					_updateCallbacks.RemoveAt(i--);
				}
			}

			// Right now you can't pause your executing sequence processors
			if (!IsPaused)
			{
				// Update all the sequence processors we may currently have running
				for (int i = 0; i < _executingSequenceProcessors.Count; i++)
				{
					SequenceProcessor processor = _executingSequenceProcessors[i];

					processor.ProcessNext((float)time.ElapsedGameTime.TotalSeconds);

					// Remove it from the list of processors when its done
					if (processor.IsComplete)
					{
						_executingSequenceProcessors.RemoveAt(i--);
					}
				}
			}

			if (!IsPaused)
			{
				OnUpdate (time);

				// The counts are cached, so cameras or layers added during this loop are first
				// updated in the next frame.
				for (int i = 0, count = _activeCameraManagers.Count; i < count; ++i)
					_activeCameraManagers [i].Update (time);
				
				for (int i = 0, count = _layers.Count; i < count; ++i)
					_layers[i].Update(time);
			}

			if (IsPaused)
			{
				OnPausedUpdate(time);
			}
		}

		protected virtual void OnPausedUpdate(GameEngineTime time) {}

		/// <summary>
		/// Touch and gesture positions are mapped from the screen through the inverse viewport
		/// matrix into game space.
		/// </summary>
		private void ProcessTouch()
		{
			IInputManager inputManager = ServiceCache<IInputManager>.Get (ScreenManager.Game);

			Matrix unproject = Matrix.Invert (ScreenManager.DrawingContext.ViewportMatrix);

            // Fix touch
            if (ScreenManager.Game.SpacialManager.Hack720pEnabled)
            {
                // The translation is multiplied on the left, so it is applied to the raw touch
                // position before the inverse viewport transform.
                unproject = Matrix.CreateTranslation(new Vector3(0, 26.5f, 0)) * unproject;
            }

			// Get the scale factor out
			Vector2 translation, scale;
			float angle;
			// Deltas are vectors, not points, so they get only the scale from the inverse matrix.
			// Applying the full transform would add the translation to a relative movement.
			MathUtil.DecomposeMatrix (ref unproject, out translation, out angle, out scale);

			// Regular touch
			var touch = inputManager.TouchState;
			for (int i = 0, count = touch.Count; i < count; i++)
			{
				TouchLocation tlocation = touch[i];

				switch (tlocation.State)
				{
					case TouchLocationState.Pressed: OnTouchBegin (tlocation.Id, Vector2.Transform (tlocation.Position, unproject)); break;
					case TouchLocationState.Moved: OnTouchMove (tlocation.Id, Vector2.Transform (tlocation.Position, unproject)); break;
					case TouchLocationState.Released: OnTouchEnd (tlocation.Id, Vector2.Transform (tlocation.Position, unproject)); break;
				}
			}
			
			// GestureSamples
			IList<GestureSample> gestures = inputManager.Gestures;
			// gestures is read only once, while the count is read again from the input manager, so
			// both must refer to the same list.
			for (int i = 0, count = inputManager.Gestures.Count; i < count; i++)
			{
				GestureSample gsample = gestures[i];

				switch (gsample.GestureType)
				{
					// Unusual, but I've added it
					case GestureType.DoubleTap: OnDoubleTap (Vector2.Transform (gsample.Position, unproject), gsample.Timestamp); break;
					
					case GestureType.DragComplete: OnDragComplete (Vector2.Transform (gsample.Position, unproject), gsample.Timestamp); break;
					case GestureType.Flick: OnFlick (Vector2.Transform (gsample.Position, unproject), gsample.Delta * scale, gsample.Timestamp); break;
					case GestureType.FreeDrag: OnFreeDrag (Vector2.Transform (gsample.Position, unproject), gsample.Delta * scale, gsample.Timestamp); break;
					case GestureType.Hold: OnHold (Vector2.Transform (gsample.Position, unproject), gsample.Timestamp); break;
					case GestureType.HorizontalDrag: OnHorizontalDrag (Vector2.Transform (gsample.Position, unproject), gsample.Delta * scale, gsample.Timestamp); break;
					// Read this: http://forums.create.msdn.com/forums/p/77480/499992.aspx
					// Need to multiply the delta by the scale too it seems
					case GestureType.Pinch: 
						OnPinch (Vector2.Transform (gsample.Position, unproject), 
						         Vector2.Transform (gsample.Position2, unproject),
						         gsample.Delta * scale,
						         gsample.Delta2 * scale,
						         gsample.Timestamp); 
						
						break;
					case GestureType.PinchComplete: OnPinchComplete (Vector2.Transform (gsample.Position, unproject), Vector2.Transform (gsample.Position2, unproject), gsample.Timestamp); break;
					case GestureType.Tap: 
						OnTap (Vector2.Transform (gsample.Position, unproject), gsample.Timestamp);
						// The ad manager receives the raw, untransformed tap position, unlike the
						// game layers.
						ServiceCache<PlatformServices>.Get(ScreenManager.Game).AdManager.OnTap(gsample.Position);
						break;
					case GestureType.VerticalDrag: OnVerticalDrag (Vector2.Transform (gsample.Position, unproject), gsample.Delta * scale, gsample.Timestamp); break;
				}
			}
		}

		/// <summary>	Gets a value indicating whether this object is paused. </summary>
		/// <value> true if this object is paused, false if not. </value>
		public bool IsPaused { get; protected set; }

		/// <summary> Draws the current screen and all layers using the given informmation, returns the target that the
		/// 	blend effects should have drawn to. </summary>
		/// <returns> A RenderTarget2D, which can be null. </returns>
		/// <param name="currentTarget"> The current render target. </param>
		/// <param name="time"> Time information. </param>
		internal RenderTarget2D Draw (RenderTarget2D currentTarget, GameEngineTime time)
		{
			// Layers draw from index 0 upward, so the most recently added layer draws first.
			GraphicsDevice device = ScreenManager.Game.GraphicsDevice;

			OnPreDraw (time);

			for (int i = 0, count = _layers.Count; i < count; ++i)
			{
				RenderTarget2D scratchTarget = null;
				ScreenLayer layer = _layers[i];

				// Only do if an infix effect is specified
				if (layer.InfixEffect != null)
				{
					// An infix effect renders only this layer into a cleared scratch target, then
					// draws that result onto the current target.
					scratchTarget = GetRenderTexture(device);
					
					// Batched drawing is flushed before every render target switch so pending
					// sprites land on the target they were meant for.
					ScreenManager.DrawingContext.Flush ();
					device.SetRenderTarget (scratchTarget);
					device.Clear (Color.Transparent);
				}
				
				layer.Draw (time);
				
				// Do if an infix effect is specified
				if (layer.InfixEffect != null)
				{
					ScreenManager.DrawingContext.Flush ();
					device.SetRenderTarget (currentTarget);
					layer.InfixEffect.Draw (scratchTarget);
					// This runs after the effect has drawn from the scratch target, because
					// releasing it returns it to the cache for reuse.
					ScreenManager.SurfaceCache.Release (scratchTarget);
				}
				
				// Do if a postfix effect is specified
				if (layer.PostfixEffect != null)
				{
					scratchTarget = GetRenderTexture (device);
					
					ScreenManager.DrawingContext.Flush ();
					device.SetRenderTarget (scratchTarget);
					// A postfix effect reads the whole target composed so far and writes into
					// scratch. After the swap, scratch becomes the current target and the old
					// current target goes back to the cache.
					layer.PostfixEffect.Draw (currentTarget);
					
					MathUtil.Swap(ref currentTarget, ref scratchTarget);
					ScreenManager.SurfaceCache.Release (scratchTarget);
				}
			}

			OnDraw (time);

			// This may be a different target from the one passed in when any layer has a postfix
			// effect. Callers must use the returned target.
			return currentTarget;
		}

		/// <summary>
		/// Gets a render texture from the cache (or creates a new one).
		/// </summary>
		/// <returns>
		/// The render texture.
		/// </returns>
		/// <param name='device'>
		/// Device.
		/// </param>
		internal RenderTarget2D GetRenderTexture(GraphicsDevice device)
		{
			// Targets always match the back buffer's size and format, so cached surfaces can be
			// shared across layers.
			return ScreenManager.SurfaceCache.AcquireRenderTarget (device.PresentationParameters.BackBufferWidth,
			                                                       device.PresentationParameters.BackBufferHeight,
			                                                       device.PresentationParameters.BackBufferFormat);
		}

		#region Callbacks
		/// <summary>	Method called when the screen is to be updated. </summary>
		/// <param name="time"> Time information. </param>
		protected virtual void OnUpdate (GameEngineTime time) {}

		/// <summary>
		/// Method called before the drawing the screen, allows the screen to perform extra work.
		/// </summary>
		///
		/// <param name="time"> Time information. </param>
		public virtual void OnPreRender (GameEngineTime time) {}

		/// <summary>
		/// Method called before the drawing the screen, allows the screen to perform extra work.
		/// </summary>
		///
		/// <param name="time"> Time information. </param>
		public virtual void OnPreDraw (GameEngineTime time) {}

		/// <summary>	Method called when the screen is about to be drawn, after everything is backed. </summary>
		/// <param name="time"> Time information. </param>
		protected virtual void OnDraw (GameEngineTime time) {}

		/// <summary>	Method called on when the game window resolution changes. </summary>
		public virtual void OnClientSizeChanged () {}

		/// <summary>	Method called when the phone that the game is running on is brought back from tombstoning. </summary>
		public virtual void OnPhoneActivated () {}

		/// <summary>	Method called when the phone is tombstoned. </summary>
		public virtual void OnPhoneDeactivated () {}

		/// <summary>	Method called when the phone is closing. </summary>
		public virtual void OnPhoneClosing () {}

		/// <summary>	Method called when [lost focus]. </summary>
		protected virtual void OnLostFocus ()
		{
			// Unregister input
			GamePadsCollection pads = ServiceCache<IInputManager>.Get (ScreenManager.Game).GamePads;
			// Unsubscribes the same handlers OnGotFocus adds. Overrides must call the base, or
			// pads keep routing input to a screen without focus.
			foreach (IGamePad pad in pads)
			{
				pad.Mapper.ActionBegin -= OnBeginActionInternal;
				pad.Mapper.ActionRepeat -= OnRepeatActionInternal;
				pad.Mapper.ActionEnd -= OnEndActionInternal;
			}
		}

		/// <summary>	Method called when [got focus]. </summary>
		protected virtual void OnGotFocus ()
		{
			// Register input
			GamePadsCollection pads = ServiceCache<IInputManager>.Get (ScreenManager.Game).GamePads;
			foreach (IGamePad pad in pads)
			{
				// Actions are assigned on every focus gain, so the mappers always reflect the
				// screen that currently has focus.
				if (InputActions != null)
				{
					pad.Mapper.Actions = InputActions;
				}
				else
				{
					pad.Mapper.UseDefaultActions ();
				}
				
				pad.Mapper.ActionBegin += OnBeginActionInternal;
				pad.Mapper.ActionRepeat += OnRepeatActionInternal;
				pad.Mapper.ActionEnd += OnEndActionInternal;
			}
		}
		#endregion

		#region Gamepad input routing events
		/// <summary>	Internal action begin version. </summary>
		private void OnBeginActionInternal (object sender, ActionEventArgs e)
		{
			// Gamepad input is dropped while transitioning, just as touch is skipped in Update.
			if(!IsTransitioning)
			OnBeginAction (sender, e);
		}

		/// <summary>	Internal action repeat version. </summary>
		private void OnRepeatActionInternal (object sender, ActionEventArgs e)
		{
			if(!IsTransitioning)
			OnRepeatAction (sender, e);
		}

		/// <summary>	Internal action end version. </summary>
		private void OnEndActionInternal (object sender, ActionEventArgs e)
		{
			if(!IsTransitioning)
			OnEndAction (sender, e);
		}

        /// <summary>Method called when the Begin gamepad action is triggered.</summary>
		protected virtual void OnBeginAction (object sender, ActionEventArgs e)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteBeginAction(sender, e);
		}

		/// <summary>	Method called when the Repeat gamepad action is triggered. </summary>
		protected virtual void OnRepeatAction (object sender, ActionEventArgs e)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteRepeatAction(sender, e);
		}

		/// <summary>	Method called when the End gamepad action is triggered. </summary>
		protected virtual void OnEndAction (object sender, ActionEventArgs e)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteEndAction(sender, e);
		}
		#endregion

		#region Touch input routing events
		/// <summary> Touch has just been registered on the screen, its position is in game space, no camera is currently
		/// 	applied so its the same as screen space. </summary>
		protected virtual void OnTouchBegin (int id, Vector2 position)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteTouchBegin(id, position);
		}

		/// <summary> Touch has moved on the screen.</summary>
		protected virtual void OnTouchMove (int id, Vector2 position)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteTouchMove(id, position);
		}

		/// <summary> Touch has been released from the screen. </summary>
		protected virtual void OnTouchEnd (int id, Vector2 position)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteTouchEnd(id, position);
		}

		/// <summary> Method called when a vertical drag is performed on the screen. </summary>
		protected virtual void OnVerticalDrag (Vector2 position, Vector2 delta, TimeSpan timeStamp)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteVerticalDrag(position, delta, timeStamp);
		}

		/// <summary>	Method called when a tap is recorded on the screen. </summary>
		/// <param name="position"> The position of the tap - aka. the position of the finger that tapped. </param>
		/// <param name="timeStamp"> The time stamp of when the gesture occured. </param>
		protected virtual void OnTap (Vector2 position, TimeSpan timeStamp)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteTap(position, timeStamp);
		}

		/// <summary> Method called when a pinch has been completed on the screen. </summary>
		protected virtual void OnPinchComplete (Vector2 position, Vector2 delta, TimeSpan timeStamp)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RoutePinchComplete(position, delta, timeStamp);
		}

		/// <summary>	Method called when a pinch has been performed on the screen. </summary>
		/// <param name="position"> The position of the first finger that did the pinch. </param>
		/// <param name="position2"> The position of the second finger that did the pinch. </param>
		/// <param name="delta"> The position difference between the last refresh for the first finger. </param>
		/// <param name="delta2"> The position difference between the last refresh for the first finger. </param>
		/// <param name="timeStamp"> The time stamp for when the gesture occured. </param>
		protected virtual void OnPinch (Vector2 position, Vector2 position2, Vector2 delta, Vector2 delta2, TimeSpan timeStamp)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RoutePinch(position, position2, delta, delta2, timeStamp);
		}

		/// <summary> Method called when a horizontal drag is performed on the screen this period. </summary>
		protected virtual void OnHorizontalDrag (Vector2 position, Vector2 delta, TimeSpan timeStamp)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteHorizontalDrag(position, delta, timeStamp);
		}
		
		/// <summary> Method called when a touch has been held in this period.  </summary>
		protected virtual void OnHold (Vector2 position, TimeSpan timeStamp)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteHold(position, timeStamp);
		}

		/// <summary> Method called when a free drag is triggered within this period. </summary>
		protected virtual void OnFreeDrag (Vector2 position, Vector2 delta, TimeSpan timeStamp)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteFreeDrag(position, delta, timeStamp);
		}
		
		/// <summary> Method called when a flick has been triggered in this period. What is considered a 'flick' is assigned
		/// 	by the TouchPanel class. </summary>
		protected virtual void OnFlick (Vector2 position, Vector2 delta, TimeSpan timeStamp)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteFlick(position, delta, timeStamp);
		}
		
		/// <summary> Method called when a drag has been completed on the screen. </summary>
		protected virtual void OnDragComplete (Vector2 position, TimeSpan timeStamp)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteDragComplete(position, timeStamp);
		}
		#endregion

		/// <summary>	Method called when the double tap gesture is recorded - unusual but I implemented it anyway. </summary>
		protected virtual void OnDoubleTap (Vector2 position, TimeSpan timeStamp)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
				_layers[i].LayoutManager.RouteDoubleTap(position, timeStamp);
		}

		/// <summary>	Method called when screen has been activated. Usually only happens when the screen is pushed on the
		/// 	screen stack for the first time. </summary>
		protected virtual void OnActivated ()
		{
			// Clears the one-shot guard so a reactivated screen can request exit again.
			_hasRequestedExit = false;
		}

		/// <summary>	Method called when screen has been deactivated. This is useful place to unload unnecessary
		/// 	content on mobile devices. </summary>
		protected virtual void OnDeactivated ()
		{
			// Everything loaded through this screen's Content is unloaded whenever the screen goes
			// inactive, so assets must be reloaded after reactivation.
			Content.Unload();
		}

		/// <summary> Gets a value indicating whether this object has been activated. If the screen has been activated
		/// 	or not.	By default this is turned off when the screen is first pushed. </summary>
		/// <value> true if this object is active, false if not. </value>
		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			internal set
			{
				// The hooks fire only on an actual change, so setting the same value again does
				// nothing.
				if (value && !_isActive)
				{
					_isActive = value;
					OnActivated ();
				}
				else if (!value && _isActive)
				{
					_isActive = value;
					OnDeactivated ();
				}
			}
		}

		/// <summary>	Gets or sets the elapsed time scale. This scales the time that this screen sees, so a value of .5 
		/// 	would appear to slow down time for that one screen - only. A value of 2 would appears to 
		/// 	speed up time. </summary>
		/// <value> The elapsed time scale.	 </value>
		public float ElapsedTimeScale { get; set; }

		/// <summary>	Gets a value indicating whether this object is in transition state.
		/// 	This value can be set from transition effects to stop all processing on the current screen during
		/// 	it transition to a new screen.	 </summary>
		/// <value> true if this object is transitioning, false if not. </value>
		public bool IsTransitioning { get; internal set; }

		/// <summary> Gets or sets a value indicating whether this Screen will capture the focus. Caused by transitions. Feature not used currently. </summary>
		/// <value> true if the screen will capture focus, false if not. </value>
		public bool CapturesFocus { get; set; }

		/// <summary>	Gets a value indicating whether this object has focus. 
		/// 	The screen that currently	responds to input has focus. </summary>
		/// <value> true if this object has focus, false if not. </value>
		public bool HasFocus
		{
			get
			{
				return _hasFocus;
			}
			internal set
			{
				// OnGotFocus and OnLostFocus fire only on a real change. This keeps pad handlers
				// from being subscribed twice.
				if (value && !_hasFocus)
				{
					_hasFocus = value;
					OnGotFocus ();
				}
				else if (!value && _hasFocus)
				{
					_hasFocus = value;
					OnLostFocus ();
				}
			}
		}

		/// <summary>	Gets the screen manager responsible for this screen. </summary>
		/// <value> The screen manager. </value>
		public ScreenManager ScreenManager { get; private set;}

		/// <summary>	Gets the entity manager for this screen, screen layers can add entities for when they update and
		/// 	draw. </summary>
		/// <value> The entity manager. </value>
		public EntityManager EntityManager { get; private set; }

		/// <summary>	Gets the physics manager. </summary>
		/// <value> The physics manager. </value>
		public PhysicsManager PhysicsManager { get; private set; }

		/// <summary>	Gets the clock manager. </summary>
		/// <value> The clock manager. </value>
		public ClockManager ClockManager { get; private set; }

		/// <summary>	Gets the binding manager. </summary>
		/// <value> The binding manager. </value>
		public BindingManager BindingManager { get; private set; }

		/// <summary>	Gets the content manager for this screen. </summary>
		/// <value> The content manager for this screen. </value>
		public ContentManager Content { get; protected set; }

		/// <summary> Gets or sets the list of input actions for the screen, used when the screen has focus. If unset
		/// 	(default), default actions will be used. </summary>
		/// <value> The input actions. </value>
		public IList<InputAction> InputActions { get; set;}

		/// <summary>	Request exit arbitrarily, used from the default OnExitRequested(EventArgs e) event handler. For
		/// 	example, when a back button is pressed. </summary>
		/// <param name="args"> The arguments indicating the exit request details. </param>
		public virtual void RequestExit (ExitRequestEventArgs args)
		{
			OnExitRequested (args);
		}

		/// <summary>	Convenience overload for OnExitRequested(ExitRequestEventArgs) that passes
		/// 	new ExitRequestEventArgs(ExitRequestType.Remove) as the exit request. </summary>
		protected void OnExitRequested ()
		{
			OnExitRequested(new ExitRequestEventArgs(ExitRequestType.Remove));
		}

		/// <summary>
		/// Method called when the screen itself requests an exit. Usually through a Transition sequence.
		/// </summary>
		///
		/// <param name="args">
		/// Event args describing the exit request.
		/// </param>
		protected virtual void OnExitRequested (ExitRequestEventArgs args)
		{
			// Only the first request raises the event. Later ones are ignored until OnActivated
			// resets the flag.
			if (!_hasRequestedExit)
			{
				_hasRequestedExit = true;

				// Fire event
				if (!ReferenceEquals (ExitRequested, null))
				{
					ExitRequested (this, args);
				}
			}
		}

		/// <summary>	Creates and adds a CameraManager based Layer to the screen for derived classes. </summary>
		/// <param name="cameraManager"> The camera manager for the layer. </param>
		/// <returns> The new layer. </returns>
		public ScreenLayer AddLayer (CameraManager cameraManager)
		{
			// Camera managers are de-duplicated, so a manager shared between layers is updated
			// once per frame.
			AddActiveCameraManager (cameraManager);
			
			ScreenLayer layer = new ScreenLayer (this, cameraManager);
			AddLayer (layer);
			
			return layer;
		}

		/// <summary>	Adds a ScreenLayer to this Screen. The layer will be inserted at the beginning of the layer list so
		/// 	it will be drawn first. The manager of this screen will take ownership of the CameraManager. </summary>
		/// <param name="layer"> The layer to add. </param>
		public void AddLayer (ScreenLayer layer)
		{
			// Inserting at index 0 shifts every existing layer's index, so indices from
			// GetLayerIndex go stale after each add.
			_layers.Insert(0, layer);
		}

        protected void AddActiveCameraManager(CameraManager cameraManager)
        {
            if (!_activeCameraManagers.Contains(cameraManager))
            {
                _activeCameraManagers.Add(cameraManager);
            }
        }

        protected void RemoveActiveCameraManager(CameraManager cameraManager)
        {
            // Contains before Remove only avoids a second scan result. Remove alone would do
            // nothing on a missing item.
            if (_activeCameraManagers.Contains(cameraManager))
            {
                _activeCameraManagers.Remove(cameraManager);
            }
        }

		/// <summary>	Gets the index of a layer, or -1 if the layer is not a part of this screen. </summary>
		/// <param name="layer"> The layer. </param>
		/// <returns> The Screen Layer Index. </returns>
		public int GetLayerIndex (ScreenLayer layer)
		{
			for (int i = 0, count = _layers.Count; i < count; ++i)
			{
				if (ReferenceEquals (_layers[i], layer))
				{
					return i;
				}
			}

			return -1;
		}

		public ScreenLayer OverlayLayer
		{
			get;
			private set;
		}

		/// <summary>	Gets the layer at the specified index. </summary>
		/// <param name="i"> The index. </param>
		/// <returns> The layer. </returns>
		public ScreenLayer GetLayer (int i)
		{
			return _layers [i];
		}

		/// <summary> Registers a callback that is called every update loop. If the callback returns true the callback
		/// 	will be removed and won't be called anymore. </summary>
		/// <param name="callback"> The callback. </param>
		public void RegisterUpdateCallback (Func<GameEngineTime, bool> callback)
		{
			_updateCallbacks.Add (callback);
		}

		/// <summary>	A variation on the Func callback that waits until a condition is true before calling the given Action. </summary>
		/// <param name="waitUntil"> Wait until. </param>
		/// <param name="doAction"> Do action. </param>
		public void RegisterUpdateCallback (Func<GameEngineTime, bool> waitUntil, Action<GameEngineTime> doAction)
		{
			_updateCallbacks.Add (
			(gameTime) =>
				{
					// The action runs once, on the first update where the condition holds, and the
					// callback is then removed.
					if (waitUntil (gameTime))
						{
							doAction (gameTime);
							return true;
						}
					else
						{
							return false;
						}
				});
		}

		/// <summary>	Determines if this screen needs to be rendered using a render target for effects. </summary>
		/// <returns> true if composition is needed, false if not. </returns>
		internal bool IsCompositionNeeded ()
		{
			// A single infix or postfix effect on any layer is enough to require a render target.
			for (int i = 0; i < _layers.Count; i++)
			{
				ScreenLayer layer = _layers[i];

				if (layer.InfixEffect != null || layer.PostfixEffect != null)
					return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Description of ScreenEffect.
	/// </summary>
	public abstract class ScreenBlendEffect
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MiveNix.Screens.ScreenBlendEffect"/> class.
		/// </summary>
		/// <param name='layer'>
		/// Owner.
		/// </param>
		public ScreenBlendEffect (ScreenLayer layer)
		{
			// The null check throws ArgumentException, not ArgumentNullException, so callers
			// catching the null-specific type will not catch this.
			if (layer == null)
			{
				throw new ArgumentException("layer");
			}

			ScreenLayer = layer;
		}

		/// <summary>
		/// Gets the screen layer that owns this effect.
		/// </summary>
		/// <value>
		/// The screen.
		/// </value>
		public ScreenLayer ScreenLayer
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Activate this instance.
		/// </summary>
		public virtual void Activate () {}

		/// <summary>
		/// Deactivate this instance.
		/// </summary>
		public virtual void Deactivate () {}

		/// <summary>
		/// Update this instance.
		/// </summary>
		/// <param name='time'>
		/// Time.
		/// </param>
		public virtual void Update (GameTime time) {}
		
		/// <summary>
		/// Called to draw.
		/// </summary>
		public abstract void Draw (Texture2D screenLayer, Texture2D background);
	}
	
	/// <summary>
	/// Description of ScreenEffect.
	/// </summary>
	public abstract class ScreenEffect
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MiveNix.Screens.ScreenEffect"/> class.
		/// </summary>
		/// <param name='layer'>
		/// Owner.
		/// </param>
		public ScreenEffect (ScreenLayer layer)
		{
			// As in ScreenBlendEffect, the null check throws ArgumentException, not
			// ArgumentNullException.
			if (layer == null)
			{
				throw new ArgumentException("layer");
			}

			ScreenLayer = layer;
		}

		/// <summary>
		/// Gets the screen layer that owns this effect.
		/// </summary>
		/// <value>
		/// The screen.
		/// </value>
		public ScreenLayer ScreenLayer
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Activate this instance.
		/// </summary>
		public virtual void Activate () {}

		/// <summary>
		/// Deactivate this instance.
		/// </summary>
		public virtual void Deactivate () {}

		/// <summary>
		/// Update this instance.
		/// </summary>
		/// <param name='time'>
		/// Time.
		/// </param>
		public virtual void Update (GameEngineTime time) {}
		
		/// <summary>
		/// Called to draw.
		/// </summary>
		/// <param name='texture'>
		/// Asset to use.
		/// </param>
		public abstract void Draw (Texture2D texture);
	}
}
