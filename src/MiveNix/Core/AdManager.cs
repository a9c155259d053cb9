/*
 * Abstract base for ad providers. It registers itself in PostServices, so GameEngine.Update runs
 * it after the main services. The constructor starts a timer that repeats int.MaxValue times and
 * calls OnAdTimerRefreshed every RefreshDuration (30 by default). That virtual property is read in
 * the base constructor, so an override must not depend on state set in a derived constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;
using MiveNix.Animation;
using MiveNix.Graphics;

namespace MiveNix.Core
{
    public abstract class AdManager : GameEngineComponent
    {
        public AdManager( GameEngine game )
            : base( game )
        {
            this.MinimumAdSpace = Rectangle.Empty;
            game.PostServices.AddService( typeof( AdManager ), this );

            Timer timer = new Timer( game.ClockManager );
            timer.Duration = RefreshDuration;
            timer.RepeatCount = int.MaxValue;
            timer.Start();
            timer.Looped += OnAdTimerRefreshed;
        }

        public Rectangle MinimumAdSpace { get; protected set; }

        public virtual float RefreshDuration
        {
            get
            {
                return 30.0f;
            }
        }

        public abstract void OnAdTimerRefreshed( object sender, EventArgs e );
        public abstract void OnAdStrategyReceived( JObject result );
        public abstract void DisableAds();
        public abstract void OnTap( Vector2 position );

        public virtual void OnClientSizeChanged( SpacialManager spacialManager )
        {
        }

        public virtual void OnPhoneActivated()
        {
        }

        public virtual void OnPhoneDeactivated()
        {
        }
    }
}
