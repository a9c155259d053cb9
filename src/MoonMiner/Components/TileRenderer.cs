/*
 * Draws one wall tile from a tile sheet of 32 by 32 cells. It picks the sheet cell from the tile's
 * eight grid neighbours and tints the tile by material, light and health. LoadContent has to run
 * before any "tile-changed" message arrives, because Receive writes into the frame that
 * LoadContent creates. "material-changed" sets the tint. "tile-changed" asks drawEdge about each
 * neighbour, chooses a column and row, and stores the source rectangle. Draw uses that rectangle
 * as the frame's cell and as the source size of a cached local transform, which it then combines
 * with the caller's transform.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using MiveNix.Graphics;
using MiveNix.Util;
using XnaEngine.Components;

using MoonMiner.Entities;

namespace MoonMiner.Components
{
  class TileRenderer : DependantComponent, IRenderer, IContentLoader
  {
    /// <summary>
    /// Cell size in pixels on the sheet; the col and row chosen in Receive are multiplied by these
    /// values to find a cell's origin.
    /// </summary>
    const int tileWidth = 32;
    const int tileHeight = 32;

    /// <summary>
    /// Starts on the top-left cell. Every assignment keeps the size at 32 by 32, so picking a new
    /// cell never changes the scale that Draw computes from this rectangle.
    /// </summary>
    Rectangle sourceRect = new Rectangle(0, 0, TileRenderer.tileWidth, TileRenderer.tileHeight);
    Texture2D tilesheet;
    Color color = Color.White;

    /// <summary>
    /// Created in LoadContent; Receive and Draw both assume it is already set.
    /// </summary>
    Frame frame;

    /// <summary>
    /// localTransform is kept between Draw calls and rebuilt only on movement; finalTransform is
    /// rebuilt on every draw.
    /// </summary>
    Matrix finalTransform;
    Matrix localTransform;

    /// <summary>
    /// Null until the first Draw, so the first call always builds localTransform.
    /// </summary>
    Vector2? lastPosition = null;

    /// <summary>
    /// BoundingBox supplies Draw's destination size, GridItem supplies the neighbour lookup, and
    /// Material drives both the tint and the edge rule.
    /// </summary>
    protected override Type[] Dependencies
    {
      get
      {
        return new Type[] { typeof(BoundingBox), typeof(GridItem), typeof(Material) };
      }
    }

    public void LoadContent(Taptitude.Screens.MoonMinerGameScreen screen, ContentManager content)
    {
      tilesheet = content.Load<Texture2D>(@"Images\MoonMiner\moontiles");
      frame = new Frame(tilesheet, Vector2.Zero);
      frame.SourceRect = sourceRect;
    }

    /// <summary>
    /// Returns true when the cell at (x, y) should leave a visible edge on this tile: it is empty
    /// or a Floor, or this tile is alive and that one dead, or this tile's material type compares
    /// higher. Receive negates the result, so its flags mean "joins".
    /// </summary>
    bool drawEdge(ItemGrid grid, int x, int y, Material myMaterial, Health myHealth)
    {
      Entity other = grid[x, y];
      if (other == null || other.Type.Equals(Floor.ID))
        return true;

      if (!myHealth.IsDead && other.GetComponent<Health>().IsDead)
        return true;

      if (myMaterial.Type > other.GetComponent<Material>().Type)
        return true;

      return false;
    }
    
    /// <summary>
    /// Subscribes after base registration; Unregister unsubscribes first and tears down the base
    /// last, in the reverse order.
    /// </summary>
    public override void Register(Entity entity)
    {
      base.Register(entity);
      entity.RegisterListener("material-changed", this);
      entity.RegisterListener("tile-changed", this);
    }

    public override void Unregister(Entity entity)
    {
      entity.UnregisterListener("material-changed", this);
      entity.UnregisterListener("tile-changed", this);
      base.Unregister(entity);
    }

    /// <summary>
    /// Each message is tested separately, so one message never triggers both branches.
    /// </summary>
    public override void Receive(string message, object data)
    {
      if (message.Equals("material-changed"))
      {
        Material material = Entity.GetComponent<Material>();
        // A material type missing from this switch leaves the previous tint in place; Lava gets
        // the darkest tint, 64 on each channel.
        switch (material.Type)
        {
          case Material.MaterialType.Dirt:
            color = Color.White;
            break;
          case Material.MaterialType.Stone:
            color = Color.LightGray;
            break;
          case Material.MaterialType.Ore:
            color = Color.DarkGray;
            break;
          case Material.MaterialType.Metal:
            color = Color.Gray;
            break;
          case Material.MaterialType.Lava:
            color = new Color(64,64,64);
            break;
        }

      }

      if (message.Equals("tile-changed"))
      {

        Material material = Entity.GetComponent<Material>();
        Health health = Entity.GetComponent<Health>();
        // The tile's own grid coordinates are the centre of the 3 by 3 neighbourhood tested below.
        GridItem item = Entity.GetComponent<GridItem>();
        ItemGrid grid = item.Grid;

        // get the corresponding source rectangle...

        bool top = !drawEdge(grid, item.X, item.Y - 1, material, health);
        // Each flag is true when that neighbour joins this tile. Row 299 counts as joined below,
        // so tiles on that row never show a bottom edge.
        bool bottom = item.Y == 299 || !drawEdge(grid, item.X, item.Y + 1, material, health);
        bool left = !drawEdge(grid, item.X - 1, item.Y, material, health);
        bool right = !drawEdge(grid, item.X + 1, item.Y, material, health);
        bool topLeft = !drawEdge(grid, item.X - 1, item.Y - 1, material, health);
        bool topRight = !drawEdge(grid, item.X + 1, item.Y - 1, material, health);
        bool bottomLeft = item.Y == 299 || !drawEdge(grid, item.X - 1, item.Y + 1, material, health);
        bool bottomRight = item.Y == 299 || !drawEdge(grid, item.X + 1, item.Y + 1, material, health);

        // Cell (0, 4) is the fallback when no pattern below matches.
        int col = 0;
        int row = 4;

        // The first matching branch wins. A diagonal is only tested when both sides next to it
        // join. Example: floor above and solid everywhere else gives top false, with left, right,
        // bottom and both lower diagonals true, which selects cell (2, 0).
        if (!top && !left && !right && bottom)
        {
          col = 0;
          row = 0;
        }
        else if (!top && !left && right && bottom && bottomRight)
        {
          col = 1;
          row = 0;
        }
        else if (!top && left && right && bottom && bottomLeft && bottomRight)
        {
          col = 2;
          row = 0;
        }
        else if (!top && left && !right && bottom && bottomLeft)
        {
          col = 3;
          row = 0;
        }
        else if (!top && !left && right && bottom && !bottomRight)
        {
          col = 4;
          row = 0;
        }
        else if (!top && left && right && bottom && !bottomLeft && !bottomRight)
        {
          col = 5;
          row = 0;
        }
        else if (!top && left && !right && bottom && !bottomLeft)
        {
          col = 6;
          row = 0;
        }
        else if (top && left && right && bottom && topLeft && topRight && bottomLeft && !bottomRight)
        {
          col = 7;
          row = 0;
        }
        else if (top && left && right && bottom && topLeft && topRight && !bottomLeft && !bottomRight)
        {
          col = 8;
          row = 0;
        }
        else if (top && left && right && bottom && topLeft && topRight && !bottomLeft && bottomRight)
        {
          col = 9;
          row = 0;
        }
        else if (top && !left && !right && bottom)
        {
          col = 0;
          row = 1;
        }
        else if (top && !left && right && bottom && topRight && bottomRight)
        {
          col = 1;
          row = 1;
        }
        else if (top && left && right && bottom && topLeft && topRight && bottomLeft && bottomRight)
        {
          // All eight neighbours join, which is the fully enclosed cell.
          col = 2;
          row = 1;
        }
        else if (top && left && !right && bottom && topLeft && bottomLeft)
        {
          col = 3;
          row = 1;
        }
        else if (top && !left && right && bottom && !topRight && !bottomRight)
        {
          col = 4;
          row = 1;
        }
        else if (!top && !left && !right && !bottom)
        {
          // No side joins, so all four edges show.
          col = 5;
          row = 1;
        }
        else if (top && left && !right && bottom && !topLeft && !bottomLeft)
        {
          col = 6;
          row = 1;
        }
        else if (top && left && right && bottom && topLeft && !topRight && bottomLeft && !bottomRight)
        {
          col = 7;
          row = 1;
        }
        else if (top && left && right && bottom && !topLeft && !topRight && !bottomLeft && !bottomRight)
        {
          col = 8;
          row = 1;
        }
        else if (top && left && right && bottom && !topLeft && topRight && !bottomLeft && bottomRight)
        {
          col = 9;
          row = 1;
        }
        else if (top && !left && !right && !bottom)
        {
          col = 0;
          row = 2;
        }
        else if (top && !left && right && !bottom && topRight)
        {
          col = 1;
          row = 2;
        }
        else if (top && left && right && !bottom && topLeft && topRight)
        {
          col = 2;
          row = 2;
        }
        else if (top && left && !right && !bottom && topLeft)
        {
          col = 3;
          row = 2;
        }
        else if (top && !left && right && !bottom && !topRight)
        {
          col = 4;
          row = 2;
        }
        else if (top && left && right && !bottom && !topLeft && !topRight)
        {
          col = 5;
          row = 2;
        }
        else if (top && left && !right && !bottom && !topLeft)
        {
          col = 6;
          row = 2;
        }
        else if (top && left && right && bottom && topLeft && !topRight && bottomLeft && bottomRight)
        {
          col = 7;
          row = 2;
        }
        else if (top && left && right && bottom && !topLeft && !topRight && bottomLeft && bottomRight)
        {
          col = 8;
          row = 2;
        }
        else if (top && left && right && bottom && !topLeft && topRight && bottomLeft && bottomRight)
        {
          col = 9;
          row = 2;
        }
        else if (!top && !left && right && !bottom)
        {
          col = 1;
          row = 3;
        }
        else if (!top && left && right && !bottom)
        {
          col = 2;
          row = 3;
        }
        else if (!top && left && !right && !bottom)
        {
          col = 3;
          row = 3;
        }
        else if (!top && left && right && bottom && bottomLeft && !bottomRight)
        {
          col = 4;
          row = 3;
        }
        else if (top && left && !right && bottom && topLeft && !bottomLeft)
        {
          col = 5;
          row = 3;
        }
        else if (top && !left && right && bottom && topRight && !bottomRight)
        {
          col = 6;
          row = 3;
        }
        else if (!top && left && right && bottom && !bottomLeft && bottomRight)
        {
          col = 7;
          row = 3;
        }
        else if (top && left && right && bottom && topLeft && !topRight && !bottomLeft && !bottomRight)
        {
          col = 8;
          row = 3;
        }
        else if (top && left && right && bottom && !topLeft && topRight && !bottomLeft && !bottomRight)
        {
          col = 9;
          row = 3;
        }
        else if (top && left && right && bottom && topLeft && !topRight && !bottomLeft && bottomRight)
        {
          col = 2;
          row = 4;
        }
        else if (top && left && right && bottom && !topLeft && topRight && bottomLeft && !bottomRight)
        {
          col = 3;
          row = 4;
        }
        else if (top && !left && right && bottom && !topRight && bottomRight)
        {
          col = 4;
          row = 4;
        }
        else if (top && left && right && !bottom && !topLeft && topRight)
        {
          col = 5;
          row = 4;
        }
        else if (top && left && right && !bottom && topLeft && !topRight)
        {
          col = 6;
          row = 4;
        }
        else if (top && left && !right && bottom && !topLeft && bottomLeft)
        {
          col = 7;
          row = 4;
        }
        else if (top && left && right && bottom && !topLeft && !topRight && bottomLeft && !bottomRight)
        {
          col = 8;
          row = 4;
        }
        else if (top && left && right && bottom && !topLeft && !topRight && !bottomLeft && bottomRight)
        {
          col = 9;
          row = 4;
        }


        // The origin is col times 32 and row times 32, so cell (2, 1) starts at pixel (64, 32).
        sourceRect = new Rectangle(tileWidth * col, tileHeight * row, TileRenderer.tileWidth, TileRenderer.tileHeight);
        // The frame receives the new rectangle so the next Draw shows the chosen cell.
        frame.SourceRect = sourceRect;

      }
    }


    public void Draw(DrawingContext context, ref Matrix transform)
    {

      // check lighting
      float light = 1.0f;
      // Light defaults to full brightness when there is no Lightable. A dead tile is halved, so
      // 0.8 becomes 0.4. Zero or negative light skips drawing.
      if (Entity.HasComponent<Lightable>())
        light = Entity.GetComponent<Lightable>().Light;
      if (Entity.GetComponent<Health>().IsDead)
        light /= 2f;
      if (light <= 0) return;

      // The transform is rebuilt only when the Physical position differs from the one stored last
      // time. A change of bounds at the same position does not rebuild it.
      if (!lastPosition.HasValue|| Entity.GetComponent<Physical>().Position != lastPosition)
      {
        BoundingRect boundingRect = new BoundingRect(Entity.GetComponent<BoundingBox>().Bounds);

        // Scales the 32-pixel cell to the bounding rectangle's size and moves it to the
        // rectangle's minimum corner.
        MatrixHelper.ComputeLocalTransform(context.RenderScale, ref sourceRect, ref boundingRect, out localTransform);

        lastPosition = Entity.GetComponent<Physical>().Position;
      }

      // compute the final transform
      Matrix.Multiply(ref localTransform, ref transform, out finalTransform);

      // Each channel is multiplied by light and alpha stays at 1. For example, LightGray (about
      // 0.83) at half light draws at about 0.41.
      Vector3 col = color.ToVector3();

      context.Draw(ref frame, new Color(col.X*light, col.Y*light, col.Z*light, 1.0f), ref finalTransform);


    }
  }
}
