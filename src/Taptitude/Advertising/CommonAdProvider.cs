/*
 * Base for a renderer of one ad unit type. The manager finds it by SupportedType, calls CreateAd
 * and PositionAd when its unit is chosen and RemoveAd when it is replaced, and forwards tap,
 * update and draw to it; OnAdError reports failures back to the manager.
 */
using Microsoft.Xna.Framework;
using MiveNix.Core;

namespace Taptitude.Advertising
{
    public abstract class CommonAdProvider
    {
        protected CommonAdManager AdManager;
        protected bool Disabled = false;

        public abstract CommonAdManager.AdUnitType SupportedType { get; }

        public CommonAdProvider(CommonAdManager adManager)
        {
            AdManager = adManager;
            // InitKnownAdUnits runs inside the base constructor, before the derived constructor
            // body.
            InitKnownAdUnits();
        }

        public abstract void Refresh();

        public abstract void CreateAd();
        public abstract void RemoveAd();

        protected abstract void InitKnownAdUnits();

        public void Disable()
        {
            Disabled = true;
            RemoveAd();
        }

        public void OnAdError()
        {
            // Only a current unit of this provider's type is penalized, but the retry is requested
            // either way.
            if (AdManager.CurrentAdUnit != null && AdManager.CurrentAdUnit.AdUnitType == SupportedType)
                AdManager.CurrentAdUnit.DisableCount = 3;
            AdManager.RequestAdOnError();
        }

        public virtual void PositionAd() { }
        public virtual void OnTap(Vector2 position) { }
        public virtual void Update(GameEngineTime time) { }
        public virtual void Draw(GameEngineTime time) { }
    }
}
