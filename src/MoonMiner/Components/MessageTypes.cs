/*
 * String names for entity messages. Listeners compare them with string Equals, so Material's
 * literal "material-changed" reaches listeners registered for MaterialChanged.
 */
namespace MoonMiner.Components
{
	internal class MessageTypes
	{
		public const string UpdateMessage = "update";
		public const string TileChangedeMessage = "tile-changed";
		public const string TileUpdated = "tile-updated";
		public const string CheckAllCollisions = "check-all-collisions";
		public const string CheckCollision = "check-collision";
		public const string Collision = "collision";
		public const string MaterialChanged = "material-changed";
		public const string BoundsChanged = "bounds-changed";
	}
}
