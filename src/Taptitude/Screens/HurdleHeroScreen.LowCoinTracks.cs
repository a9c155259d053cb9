/*
 * Produces the ordered track segments for the low-coin run of this screen as a lazy iterator,
 * built by calls to CombineTrackParts with a ground track, a hurdle layout or null for none, and
 * loot. The run goes through tutorial, stamina and health segments, then walls of hurdles, each
 * wall preceded by plain dirt segments. It ends on three plain segments.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SelsaVik;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Nothing is created until the caller pulls the next item. Each new enumeration starts
        /// again at the first tutorial segment and calls every Create method afresh. The sequence
        /// is finite, with 46 segments in all.
        /// </summary>
        public IEnumerable<TrackSprite> GetTracks()
        {
            //Tutorial
            for (int i = 0; i < 3; i++)
            {
                // Tutorial segments are plain dirt with no hurdles and only low coins.
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            }

            //stamina
            for (int i = 0; i < 3; i++)
            {
                // The only difference from the tutorial is the ground, which comes from
                // CreateStaminaTrack.
                yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0, LootType.LowCoins));
            }

            //health
            for (int i = 0; i < 3; i++)
            {
                // These segments use CreateHealthTrack as the ground, with the same null hurdles
                // and low-coin loot.
                yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.LowCoins));
            }

            //wall
            for (int i = 0; i < 3; i++)
            {
                // These three plain segments lead into the first wall.
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            }
            // SpawnGapGroup gets two hurdle lists and 75f. The first list is one box then a bomb,
            // and the second is a bomb then five boxes, so the bombs are listed last and first
            // respectively. The loot joins a low-coin call that has an extra 0.75f argument with a
            // high-coin call.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(
                Concat(SpawnMany(CreateBoxHurdle, 1), SpawnMany(CreateBombHurdle, 1)),
                Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 5)), 75f),
                Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            //SMALL WALL
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // From here on, every small wall follows exactly two plain segments.
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // One box moves from the second list to the first (2 and 4), so the wall keeps six
            // boxes.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(
                Concat(SpawnMany(CreateBoxHurdle, 2), SpawnMany(CreateBombHurdle, 1)),
                Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 4)), 75f),
                Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // The boxes are now even at 3 and 3.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(
                Concat(SpawnMany(CreateBoxHurdle, 3), SpawnMany(CreateBombHurdle, 1)),
                Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 3)), 75f),
                Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // Each bomb is swapped for CreateSuperBombHurdle, keeping three boxes on each side.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(
                Concat(SpawnMany(CreateBoxHurdle, 3), SpawnMany(CreateSuperBombHurdle, 1)),
                Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBoxHurdle, 3)), 75f),
                Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // The boxes become bombs as well, giving three bombs plus a super bomb in each list.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(
                Concat(SpawnMany(CreateBombHurdle, 3), SpawnMany(CreateSuperBombHurdle, 1)),
                Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBombHurdle, 3)), 75f),
                Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            
            //LARGE WALL
            for (int i = 0; i < 5; i++)
            {
                // Five plain segments open the large-wall section, more than the two used between
                // small walls.
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            }
            // This layout repeats the last small wall. From here the walls run through the
            // small-wall layouts in reverse order.
            yield return CombineTrackParts(CreateDirtTrack(),SpawnGapGroup(
                Concat(SpawnMany(CreateBombHurdle, 3), SpawnMany(CreateSuperBombHurdle, 1)),
                Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBombHurdle, 3)), 75f),
                Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // Mirrors the small wall with boxes and super bombs.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(
                Concat(SpawnMany(CreateBoxHurdle, 3), SpawnMany(CreateSuperBombHurdle, 1)),
                Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBoxHurdle, 3)), 75f),
                Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // Mirrors the even split of three boxes on each side.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(
                Concat(SpawnMany(CreateBoxHurdle, 3), SpawnMany(CreateBombHurdle, 1)),
                Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 3)), 75f),
                Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // Mirrors the split of two boxes and four boxes.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(
                Concat(SpawnMany(CreateBoxHurdle, 2), SpawnMany(CreateBombHurdle, 1)),
                Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 4)), 75f),
                Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // Mirrors the first wall, with one box and five boxes.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(
                Concat(SpawnMany(CreateBoxHurdle, 1), SpawnMany(CreateBombHurdle, 1)),
                Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 5)), 75f),
                Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            // Three closing plain segments. After them the iterator returns and the sequence ends.
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            }
            
        }
    }
}
