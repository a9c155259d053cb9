/*
 * Holds the SwapCraft grid and saves it to cloud storage as XML. The constructor builds the grid,
 * gives each of the four corner tiles a fixed upgrade and locks it, then starts an asynchronous
 * load with this object as the data context. Save writes every cell plus the score. Load fills
 * only unlocked cells, so corner pieces always come from the constructor. Setting Score raises the
 * storage system's dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using System.Xml.Linq;

using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Animation;
using MiveNix.Util;

using Taptitude.Upgrades;

using Taptitude.Sprites;
using Taptitude.Storage;

namespace Taptitude
{
	/// <summary>
	/// A class which wraps all game state for SwapCraft
	/// </summary>
	public class SwapCraftStorage : IDataContext
	{
		private ContentManager _content;
		private SwapGrid<SwapCraftSprite> _swapGrid;
		private StorageSystem _gridStorage;
		
		private int _score;
		
		public SwapCraftStorage(TaptitudeGame game, ContentManager content, Point dimensions)
		{
			this.TaptitudeGame = game;
			
			this._content = content;
			this.IsLoaded = false;
			
			// Setting GridDimensions rebuilds every tile, so it must come before the corner setup
			// below; the later size, position and stroke settings only re-lay out the existing
			// tiles.
			this._swapGrid = new SwapGrid<SwapCraftSprite>(content)
			{
				GridDimensions = dimensions,
				GridSize = new Vector2(480, 480),
				Position = new Vector2(240, 400),
				StrokeThickness = 5,
			};
			
			var upgrade_service = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);
				
			this.SwapGrid[new Point(0, 0)].Root.Color = Color.Lerp(Color.Black, Color.Yellow, 0.3f);
			// SetContent does nothing on a locked tile, so each corner gets its upgrade before
			// Locked is set.
			this.SwapGrid[new Point(0, 0)].SetContent(new List<SwapCraftSprite>()
			{
				new SwapCraftSprite(this._content, upgrade_service.GetUpgrade("quark")) ,
			});;
			this.SwapGrid[new Point(0, 0)].Contents.ElementAt(0).IsCorner = true;
			this.SwapGrid[new Point(0, 0)].Locked = true;
			
			// The remaining corners are (X-1, 0), (0, Y-1) and (X-1, Y-1); for a 4 by 4 grid these
			// are (3,0), (0,3) and (3,3).
			this.SwapGrid[new Point(this.SwapGrid.GridDimensions.X - 1, 0)].Root.Color = Color.Lerp(Color.Black, Color.Yellow, 0.3f);
			this.SwapGrid[new Point(this.SwapGrid.GridDimensions.X - 1, 0)].SetContent(new List<SwapCraftSprite>()
			{
				new SwapCraftSprite(this._content, upgrade_service.GetUpgrade("red")) ,
			});;
			this.SwapGrid[new Point(this.SwapGrid.GridDimensions.X - 1, 0)].Contents.ElementAt(0).IsCorner = true;
			this.SwapGrid[new Point(this.SwapGrid.GridDimensions.X - 1, 0)].Locked = true;
			
			this.SwapGrid[new Point(0, this.SwapGrid.GridDimensions.Y - 1)].Root.Color = Color.Lerp(Color.Black, Color.Yellow, 0.3f);
			this.SwapGrid[new Point(0, this.SwapGrid.GridDimensions.Y - 1)].SetContent(new List<SwapCraftSprite>()
			{
				new SwapCraftSprite(this._content, upgrade_service.GetUpgrade("green")) ,
			});;
			this.SwapGrid[new Point(0, this.SwapGrid.GridDimensions.Y - 1)].Contents.ElementAt(0).IsCorner = true;
			this.SwapGrid[new Point(0, this.SwapGrid.GridDimensions.Y - 1)].Locked = true;
			
			this.SwapGrid[new Point(this.SwapGrid.GridDimensions.X - 1, this.SwapGrid.GridDimensions.Y - 1)].Root.Color = Color.Lerp(Color.Black, Color.Yellow, 0.3f);
			this.SwapGrid[new Point(this.SwapGrid.GridDimensions.X - 1, this.SwapGrid.GridDimensions.Y - 1)].SetContent(new List<SwapCraftSprite>()
			{
				new SwapCraftSprite(this._content, upgrade_service.GetUpgrade("blue")) ,
			});;
			this.SwapGrid[new Point(this.SwapGrid.GridDimensions.X - 1, this.SwapGrid.GridDimensions.Y - 1)].Contents.ElementAt(0).IsCorner = true;
			this.SwapGrid[new Point(this.SwapGrid.GridDimensions.X - 1, this.SwapGrid.GridDimensions.Y - 1)].Locked = true;
			
			this._gridStorage = ServiceCache<CloudStorageManager>.Get(this.TaptitudeGame)
				.GetStorageSystem(CloudStorageManager.SwapCraftStorageName);
			// IsLoaded becomes true only in this completion callback, and FlushStorage checks it.
			this._gridStorage.LoadAsync(this, () => { this.IsLoaded = true; });
		}
		
		/// <summary>
		/// Calls made before the load callback has set IsLoaded are dropped, not queued.
		/// </summary>
		public void FlushStorage()
		{
			if (this.IsLoaded)
				this._gridStorage.FlushAsync(this);
		}
		
		public void Update(GameEngineTime time)
		{
			this._gridStorage.Update(time, this);
		}
		
		public void Load(XElement root)
		{
			var upgrade_service = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);
			
			// Each SwapCraftNode carries integer PosX and PosY attributes and an optional Upgrade
			// name.
			foreach (var node in root.Elements("SwapCraftNode"))
			{
				var posx = Int32.Parse(node.Attribute("PosX").Value);
				var posy = Int32.Parse(node.Attribute("PosY").Value);
				
				var upname = String.Empty;
					
				if (node.Attribute("Upgrade") != null)
					upname = node.Attribute("Upgrade").Value;
				
				// A node is applied only if it lies inside the current grid, names an upgrade and
				// targets an unlocked tile. With a 4 by 4 grid, a node at PosX 4 is skipped by the
				// first test, and a node for the locked corner (0,0) is skipped by the last.
				if (this.SwapGrid.GridDimensions.X > posx && 
					this.SwapGrid.GridDimensions.Y > posy && 
					!String.IsNullOrEmpty(upname) && !this.SwapGrid[new Point(posx, posy)].Locked)
					this.SwapGrid[new Point(posx, posy)].SetContent(new List<SwapCraftSprite>()
					{
						new SwapCraftSprite(this._content, upgrade_service.GetUpgrade(upname)),
					});
			}
			
			{
				// The score goes straight into the field, so loading does not mark the state dirty
				// the way the Score setter would.
				var combo = root.Element("ComboBonus");
					
				if (combo != null)
					this._score = Int32.Parse(combo.Value);
			}
		}
		
		public void Save(XElement root)
		{
			// Writes one node per cell in row-major order, including empty and locked cells. Only
			// unlocked cells with contents get an Upgrade attribute, taken from the first content
			// sprite.
			for (int r = 0; r < this.SwapGrid.GridDimensions.Y; r++)
			{
				for (int c = 0; c < this.SwapGrid.GridDimensions.X; c++)
				{
					var node = new XElement("SwapCraftNode", new XAttribute("PosX", c), new XAttribute("PosY", r));
					
					var gridspot = this.SwapGrid[new Point(c, r)];
					
					if (gridspot != null && !gridspot.Locked && gridspot.Contents.Count() > 0)
					{
						var upgrade = gridspot.Contents.ElementAt(0);
						
						node.SetAttributeValue("Upgrade", upgrade.Upgrade.SerializeName);
					}
					
					root.Add(node);
				}
			}
			
			// Load reads the score back from this ComboBonus element.
			root.Add(new XElement("ComboBonus") { Value = this._score.ToString() });
		}
		
		/// <summary>
		/// Delegates to the storage system, so this object keeps no dirty flag of its own.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return this._gridStorage.IsDirty;
			}
			set
			{
				this._gridStorage.IsDirty = value;
			}
		}
		
		public int Score
		{
			get
			{
				return this._score;
			}
			// Every assignment marks the state dirty, even when the value is unchanged.
			set
			{
				this._score = value;
				this.IsDirty = true;
			}
		}
		
		public SwapGrid<SwapCraftSprite> SwapGrid
		{
			get
			{
				return this._swapGrid;
			}
		}
		
		public bool IsLoaded
		{
			get;
			private set;
		}
		
		public TaptitudeGame TaptitudeGame
		{
			get;
			private set;
		}
	}
}
