using System;

namespace MiveNix.Core {
	/// <summary>
	/// Platform services outside the game: tile icons, the browser, store pages and mail. Check
	/// SupportsTileIcons before calling the tile icon methods.
	/// </summary>
	public interface ITaskManager {
		#region Properties

		/// <summary>
		/// Returns if the device supports tile icons, false otherwise.
		/// </summary>
		bool SupportsTileIcons { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Returns if a secondary tile exists at the destination request.
		/// </summary>
		/// <param name="destination">The tile path.</param>
		bool TileIconExists(Uri destination);
		
		/// <summary>
		/// Creates a secondary tile on the device.
		/// </summary>
		/// <param name="destination">The tile path.</param>
		/// <param name="data">The data for the tile.</param>
		void CreateTileIcon(Uri destination, TileData data);

		/// <summary>
		/// Updates the secondary tile on the device.
		/// </summary>
		/// <param name="destination">The tile path.</param>
		/// <param name="data">The data for the tile.</param>
		void UpdateTileIcon(Uri destination, TileData data);

		/// <summary>
		/// Shows the web browser with the URL provided.
		/// </summary>
		void ShowWebBrowserTask(string url);

		/// <summary>
		/// Shows the review screen on the marketplace for the game.
		/// </summary>
		void ShowMarketplaceReviewTask();

		/// <summary>
		/// Shows the game store for the game.
		/// </summary>
		void ShowMarketplaceDetailTask(string identifier);

		/// <summary>
		/// Shows the search tasks on the marketplace for the game.
		/// </summary>
		void ShowMarketplaceSearchTask(string searchTerms);

		/// <summary>
		/// Opens the platform mail composer with the given recipients, copy line, subject and body
		/// filled in.
		/// </summary>
		void ShowEmailComposeTask(string to, string cc, string subject, string body);
		#endregion
	}
}
