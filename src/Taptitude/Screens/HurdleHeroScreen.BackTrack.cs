/*
 * Builds a fixed, ordered course of track segments for the runner screen, yielding one TrackSprite
 * per CombineTrackParts call. Each segment joins a track piece, an optional hurdle group and loot.
 * Segments without hurdles pass null in the hurdle slot and carry only low coins. The course opens
 * hurdle-free. It then steps through box, super box, bomb and super bomb hurdles while raising
 * ApplyOscillation's third argument, and ends with four ten-segment loops whose fourth argument
 * shifts per segment. As an iterator it creates nothing until a caller enumerates that far, and
 * every new enumeration runs the factory calls again.
 */
using System.Collections.Generic;
using SelsaVik;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Yields 72 segments: 32 before the final loops and 40 from them. A consumer that stops
        /// early never triggers the Create calls for later segments.
        /// </summary>
        protected IEnumerable<TrackSprite> MakeBackTrack()
        {
            // The first twelve segments have no hurdles and the same low-coin loot. Only the
            // middle three swap dirt for health track.
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            
            yield return CombineTrackParts( CreateHealthTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateHealthTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateHealthTrack(), null, CreateLoot(0, LootType.LowCoins) );
            
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            
            // Seven segments, each with three super box hurdles from SpawnMany, the only place
            // more than one hurdle spawns per segment. Their loot concatenates low coins at 0,
            // with an extra 0.75f argument, and high coins at 50.
            for( int i = 0; i < 7; ++i )
                yield return CombineTrackParts( 
                    CreateDirtTrack(), 
                    ApplyOscillation( SpawnMany( CreateSuperBoxHurdle, 3 ), 300, 0.5f ), 
                    Concat<Loot>( 
                        CreateLoot( 0, LootType.LowCoins, 0.75f ), 
                        CreateLoot( 50, LootType.HighCoins )
                    ) 
                );
            // From here, each hurdle segment is preceded by two plain ones. The hurdle type and
            // third ApplyOscillation argument pair up as box 0.75, super box 1, bomb 1.25 and
            // super bomb 1.5.
            yield return CombineTrackParts( 
                CreateDirtTrack(), 
                ApplyOscillation( SpawnMany( CreateBoxHurdle, 1 ), 300, 0.75f ), 
                Concat<Loot>( 
                    CreateLoot( 0, LootType.LowCoins, 0.75f ), 
                    CreateLoot( 50, LootType.HighCoins )
                ) 
            );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( 
                CreateDirtTrack(), 
                ApplyOscillation( SpawnMany( CreateSuperBoxHurdle, 1 ), 300, 1f ), 
                Concat<Loot>( 
                    CreateLoot( 0, LootType.LowCoins, 0.75f ), 
                    CreateLoot( 50, LootType.HighCoins )
                ) 
            );

            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( 
                CreateDirtTrack(), 
                ApplyOscillation( SpawnMany( CreateBombHurdle, 1 ), 300, 1.25f ), 
                Concat<Loot>( 
                    CreateLoot( 0, LootType.LowCoins, 0.75f ), 
                    CreateLoot( 50, LootType.HighCoins )
                ) 
            );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( 
                CreateDirtTrack(), 
                ApplyOscillation( SpawnMany( CreateSuperBombHurdle, 1 ), 300, 1.5f ), 
                Concat<Loot>( 
                    CreateLoot( 0, LootType.LowCoins, 0.75f ), 
                    CreateLoot( 50, LootType.HighCoins )
                ) 
            );

            // Three plain segments separate the single-hurdle ramp from the looped sections.
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );
            yield return CombineTrackParts( CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins) );

            // The fourth argument is 0.2f * i, so i = 0 gives 0, i = 5 gives 1.0 and i = 9 gives
            // 1.8. Consecutive segments differ by 0.2, while the third argument stays at the box
            // value 0.75.
            for( int i = 0; i < 10; ++i )
                yield return CombineTrackParts( 
                    CreateDirtTrack(), 
                    ApplyOscillation( SpawnMany( CreateBoxHurdle, 1 ), 300, 0.75f, 0.2f * i ), 
                    Concat<Loot>( 
                        CreateLoot( 0, LootType.LowCoins, 0.75f ), 
                        CreateLoot( 50, LootType.HighCoins )
                    ) 
                );

            // Same pattern for super box hurdles, with the third argument at 1 and the per-segment
            // offset again running from 0 to 1.8.
            for( int i = 0; i < 10; ++i )
                yield return CombineTrackParts( 
                    CreateDirtTrack(), 
                    ApplyOscillation( SpawnMany( CreateSuperBoxHurdle, 1 ), 300, 1f, 0.2f * i ), 
                    Concat<Loot>( 
                        CreateLoot( 0, LootType.LowCoins, 0.75f ), 
                        CreateLoot( 50, LootType.HighCoins )
                    ) 
                );

            // Same pattern for bomb hurdles, with the third argument at 1.25.
            for( int i = 0; i < 10; ++i )
                yield return CombineTrackParts( 
                    CreateDirtTrack(), 
                    ApplyOscillation( SpawnMany( CreateBombHurdle, 1 ), 300, 1.25f, 0.2f * i ), 
                    Concat<Loot>( 
                        CreateLoot( 0, LootType.LowCoins, 0.75f ), 
                        CreateLoot( 50, LootType.HighCoins )
                    ) 
                );

            // Last loop, for super bomb at 1.5. After its tenth segment the method returns, so
            // enumeration ends and the course is finite.
            for( int i = 0; i < 10; ++i )
                yield return CombineTrackParts( 
                    CreateDirtTrack(), 
                    ApplyOscillation( SpawnMany( CreateSuperBombHurdle, 1 ), 300, 1.5f, 0.2f * i ), 
                    Concat<Loot>( 
                        CreateLoot( 0, LootType.LowCoins, 0.75f ), 
                        CreateLoot( 50, LootType.HighCoins )
                    ) 
                );
        }
    }
}
