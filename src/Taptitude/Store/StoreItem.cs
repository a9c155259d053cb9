using System.Collections.Generic;
using TalreRia;

namespace Taptitude.Store
{
    /// <summary>
    /// Shop item data; Cost is text and Rewards may be null, as nothing here initialises it.
    /// </summary>
    public class StoreItem
    {
		public string Title { get; set; }
        public string Description { get; set; }
        public string Cost { get; set; }
		public string Icon { get; set; }
        public string Id { get; set; }
        public bool OnSale { get; set; }
        public bool Owned { get; set; }
        public string Keywords { get; set; }
        public List<RedeemAsset> Rewards { get; set; }
        // The minimum version of the game for the user to have this item.
        public float MinVersion { get; set; }
        /// <summary>
        /// Presumably a sort position among store items; no range is enforced.
        /// </summary>
        public int Order { get; set; }
    }
}
