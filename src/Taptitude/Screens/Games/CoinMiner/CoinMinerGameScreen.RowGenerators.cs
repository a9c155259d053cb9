/*
 * Static generators that build rows of mining tiles for the coin mining screen, each yielding
 * tiles lazily from MinerTile.Create. The fixed generators each yield ten tiles: all air, one
 * grass kind, mixed grass, or grass and dirt. FromString yields one tile per character of a row
 * string. It maps letters to tile families with random variants and small TnT chances, and gives
 * any character a separate chance to become a chest. Tiles are created only as the caller
 * enumerates, so enumerating the same row twice creates new tiles and makes new random choices.
 */
using System.Collections.Generic;
using MiveNix;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using MiveNix.Graphics;
using Taptitude.Sprites;

namespace Taptitude.Screens.Games.CoinMiner
{
    public static class RowSpawners
    {
        public static IEnumerable<MinerTile> AirRow(CoinMinerScreen screen)
        {
            // Ten tiles per row, the width shared by every fixed generator here.
            for (int i = 0; i < 10; i++)
            {
                yield return MinerTile.Create(MinerTileType.Air, screen);
            }
        }

        public static IEnumerable<MinerTile> SoftGrassRow(CoinMinerScreen screen)
        {
            for (int i = 0; i < 10; i++)
            {
                yield return MinerTile.Create(MinerTileType.Grass1, screen);
            }
        }

        public static IEnumerable<MinerTile> GrassRow(CoinMinerScreen screen)
        {
            for (int i = 0; i < 10; i++)
            {
                // Each tile picks its grass variant independently of its neighbours.
                yield return MinerTile.Create(MathUtil.RandomBool() ? MinerTileType.Grass1 : MinerTileType.Grass2, screen);
            }
        }

        public static IEnumerable<MinerTile> SoftRow(CoinMinerScreen screen)
        {
            for (int i = 0; i < 10; i++)
            {
                // Each tile first picks the grass or dirt family through RandomBool(0.8f), then a
                // variant within that family.
                if (MathUtil.RandomBool(0.8f))
                {
                    yield return MinerTile.Create(MathUtil.RandomBool() ? MinerTileType.Grass1 : MinerTileType.Grass2, screen);
                }
                else
                {
                    yield return MinerTile.Create(MathUtil.RandomBool() ? MinerTileType.Dirt1 : MinerTileType.Dirt2, screen);
                }
            }
        }

        /// <summary>
        /// Row width equals the string length, with no width check; an empty string yields no
        /// tiles.
        /// </summary>
        public static IEnumerable<MinerTile> FromString(string line, CoinMinerScreen screen)
        {
            var difficulityLevel = .005f;
            foreach (var c in line)
            {
                char realchar = c;
                // The chest roll happens before the switch, so any character, including 'a' and
                // unknown ones, can be replaced by a chest.
                var isDitry = MathUtil.RandomBool(difficulityLevel);
                if (isDitry)
                {
                    realchar = 'c';
                }
                switch (realchar)
                {
                    case 'g':
                        // The TnT roll comes first and the variant roll only if it fails; the
                        // value passed for TnT rises from .01 for grass to .02 for dirt and .05
                        // for rock.
                        yield return MinerTile.Create(MathUtil.RandomBool(.01F) ? MinerTileType.TnT : MathUtil.RandomBool() ? MinerTileType.Grass1 : MinerTileType.Grass2, 
                            screen);
                        break;
                    case 'd':
                        yield return MinerTile.Create(MathUtil.RandomBool(.02F) ? MinerTileType.TnT : MathUtil.RandomBool() ? MinerTileType.Dirt1 : MinerTileType.Dirt2, 
                            screen);
                        break;
                    case 'r':
                        yield return MinerTile.Create(MathUtil.RandomBool(.05F) ? MinerTileType.TnT : MathUtil.RandomBool() ? MinerTileType.Rock1 : MinerTileType.Rock2, 
                            screen);
                        break;
                    case '$':
                        yield return MinerTile.Create(MathUtil.RandomBool() ? MinerTileType.Gold1 : MinerTileType.Gold2, 
                            screen);
                        break;
                    case 'G': // Tree
                        // Chooses between the two gem kinds through RandomBool(.8F).
                        yield return MinerTile.Create(MathUtil.RandomBool(.8F) ? MinerTileType.Gem : MinerTileType.Gem2, 
                            screen);
                        break;
                    case 'T':
                        yield return MinerTile.Create(MinerTileType.TnT, screen);
                        break;
                    case 'a':
                        yield return MinerTile.Create(MinerTileType.Air, screen);
                        break;
                    case 'c':
                        yield return MinerTile.Create(MinerTileType.Chest, screen);
                        break;
                    case 'o':
                        yield return MinerTile.Create(MinerTileType.Obsidian, screen);
                        break;
                    case 's':
                        yield return MinerTile.Create(MinerTileType.SemiSolid, screen);
                        break;
                    // Matching is case-sensitive, so any unlisted character, such as 'R' or a
                    // space, becomes a Solid tile.
                    default:
                        yield return MinerTile.Create(MinerTileType.Solid, screen);
                        break;
                }
            }
        }

    }
}
