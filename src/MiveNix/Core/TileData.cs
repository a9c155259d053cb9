namespace MiveNix.Core
{
    /// <summary>
    /// Describes the Title in the system tray.
    /// </summary>
    public class TileData
    {
        /// <summary>
        /// Gets or sets the Title of the Tile.  
        /// 
        /// This is the first place we will look in the system tray
        /// to look for an indication that there is new information for
        /// the user.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the back title.
        /// </summary>
        /// <value>
        /// The name of the back tile.
        /// </value>
        public string BackTitle { get; set; }

        /// <summary>
        /// Gets or sets the back background image path.
        /// </summary>
        /// <value>
        /// The back background image path.
        /// </value>
        public string BackBackgroundImagePath { get; set; }

        /// <summary>
        /// Gets or sets the background image path.
        /// </summary>
        /// <value>
        /// The background image path.
        /// </value>
        public string BackgroundImagePath { get; set; }

        /// <summary>
        /// Gets or sets the back content.
        /// </summary>
        /// <value>
        /// The back content.
        /// </value>
        public string BackContent { get; set; }

        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int? Count { get; set; }
    }
}
