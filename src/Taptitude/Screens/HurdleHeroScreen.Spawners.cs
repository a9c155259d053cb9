using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiveNix;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    /// <summary>
    /// Helpers the milestone pieces call (HurdleHeroScreen.2 and the level pieces), written from
    /// their calls. Hurdles are stacked upward from a tile's top the way CombineTrackParts stacks
    /// them; an opening is a gap hurdle, one crate high unless a height is given.
    /// </summary>
    public partial class HurdleHeroScreen
    {
        /// <summary>
        /// One track tile from the given parts: a TrackSprite is the tile (a dirt tile when none is
        /// given; further tiles go back to their pools), a hurdle or a sequence of hurdles is
        /// stacked, a null in a sequence is an opening one crate high. A number is room along the
        /// track between this tile's hurdles and its neighbours' (the milestones' 100 to 346): the
        /// tile is that much wider, its hurdles in the middle.
        /// </summary>
        TrackSprite StandardTrackSpawner(params object[] parts)
        {
            var tiles = parts.OfType<TrackSprite>().ToList();
            foreach (var extra in tiles.Skip(1)) ReleaseTrack(extra);
            var track = CombineTrackParts(tiles.Count > 0 ? tiles[0] : CreateDirtTrack(), parts.SelectMany(StackOf), null);
            track.Width = 2 * TrackSprite.BaseRadius + parts.Where(p => p is float || p is int).Sum(p => Convert.ToSingle(p));
            return track;
        }

        IEnumerable<HurdleSprite> StackOf(object part)
        {
            if (part is HurdleSprite) return new[] { (HurdleSprite)part };
            if (part is IEnumerable<HurdleSprite>)
                return ((IEnumerable<HurdleSprite>)part).Select(h => h ?? CreateGapHurdle(BoxHurdleSprite.Size));
            return Enumerable.Empty<HurdleSprite>();
        }

        /// <summary>Five slots from the tile up; a null slot is an opening.</summary>
        IEnumerable<HurdleSprite> Helper(HurdleSprite s0, HurdleSprite s1, HurdleSprite s2, HurdleSprite s3, HurdleSprite s4)
        {
            return new[] { s0, s1, s2, s3, s4 };
        }

        /// <summary>The milestone-4 stack: the hurdle alone on the tile.</summary>
        IEnumerable<HurdleSprite> Milestone4Helper(HurdleSprite hurdle)
        {
            yield return hurdle;
        }

        /// <summary>A plain tile: no hurdles.</summary>
        IEnumerable<HurdleSprite> DefaultTrackSpawner()
        {
            yield break;
        }

        /// <summary>A gap group that sways: the hurdle, the opening, then the top group, oscillated.</summary>
        IEnumerable<HurdleSprite> WaveTrackSpawner(HurdleSprite bottom, IEnumerable<HurdleSprite> top, float gap)
        {
            return ApplyOscillation(SpawnGapGroup(new[] { bottom }, top, gap), RunnerSprite.JumpHeight / 4, 2);
        }

        /// <summary>A run of openings, each one crate high.</summary>
        IEnumerable<HurdleSprite> CreateGapHurdleRow(int count)
        {
            return Enumerable.Range(0, count).Select(i => (HurdleSprite)CreateGapHurdle(BoxHurdleSprite.Size));
        }

        HurdleBuilder CreateBuilderHurdle()
        {
            return new HurdleBuilder(this);
        }

        /// <summary>
        /// A column of crate slots (8 unless CreateRow says otherwise) shaped step by step. Only the
        /// step names tell what they do: Row sets the crates, Offset and AndOffset (one crate)
        /// lift the column, Studder spaces the slots, Half keeps the lower half, Middle opens the
        /// two middle slots, Button the bottom one, Alpha/Beta/GammaAlpha/GammaBeta the first to
        /// fourth from the bottom (Inferior likewise, Superior from the top), Below and Above make
        /// the lowest and highest crate a bomb. Enumerating builds the hurdles.
        /// </summary>
        class HurdleBuilder : IEnumerable<HurdleSprite>
        {
            private readonly HurdleHeroScreen _screen;
            private List<char> _slots = Enumerable.Repeat('b', 8).ToList();   // b crate, x bomb, space opening
            private float _offset, _spacing;

            public HurdleBuilder(HurdleHeroScreen screen) { _screen = screen; }

            public HurdleBuilder CreateRow(int count) { _slots = Enumerable.Repeat('b', count).ToList(); return this; }
            public HurdleBuilder CreateOffset(float height) { _offset += height; return this; }
            public HurdleBuilder CreateAndOffset() { return CreateOffset(BoxHurdleSprite.Size); }
            public HurdleBuilder CreateStudder(float fraction) { _spacing = fraction * BoxHurdleSprite.Size; return this; }
            public HurdleBuilder CreateHalf() { _slots = _slots.Take(_slots.Count / 2).ToList(); return this; }
            public HurdleBuilder CreateMiddle() { Set(_slots.Count / 2 - 1, ' '); return Set(_slots.Count / 2, ' '); }
            public HurdleBuilder CreateButton() { return Set(0, ' '); }
            public HurdleBuilder CreateAlpha() { return Set(0, ' '); }
            public HurdleBuilder CreateBeta() { return Set(1, ' '); }
            public HurdleBuilder CreateGammaAlpha() { return Set(2, ' '); }
            public HurdleBuilder CreateGammaBeta() { return Set(3, ' '); }
            public HurdleBuilder CreateInferiorAlpha() { return Set(0, ' '); }
            public HurdleBuilder CreateInferiorBeta() { return Set(1, ' '); }
            public HurdleBuilder CreateSuperiorAlpha() { return Set(_slots.Count - 1, ' '); }
            public HurdleBuilder CreateSuperiorBeta() { return Set(_slots.Count - 2, ' '); }
            public HurdleBuilder CreateBelow() { return Set(0, 'x'); }
            public HurdleBuilder CreateAbove() { return Set(_slots.Count - 1, 'x'); }

            private HurdleBuilder Set(int slot, char kind)
            {
                if (slot >= 0 && slot < _slots.Count) _slots[slot] = kind;
                return this;
            }

            public IEnumerator<HurdleSprite> GetEnumerator()
            {
                if (_offset > 0) yield return _screen.CreateGapHurdle(_offset);
                for (int i = 0; i < _slots.Count; i++)
                {
                    if (i > 0 && _spacing > 0) yield return _screen.CreateGapHurdle(_spacing);
                    yield return _slots[i] == 'b' ? _screen.CreateBoxHurdle()
                        : _slots[i] == 'x' ? _screen.CreateBombHurdle()
                        : _screen.CreateGapHurdle(BoxHurdleSprite.Size);
                }
            }

            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }

        /// <summary>Sequence step that runs Work once, with the processor and the frame's time.</summary>
        class DefaultOperation : IOperation
        {
            public Action<SequenceProcessor, float> Work { get; set; }

            public bool Execute(SequenceProcessor processor, ref float elapsedTime)
            {
                Work(processor, elapsedTime);
                return true;
            }
        }

        // Bonus loot of the level pieces' last stretches: more of the loot the piece's other
        // stretches give at that place (low coins in .4 and .5, medium coins in .14 and .20).
        Loot CreateBoxHurdleBonusLoot() { return CreateLoot(LootType.LowCoins, 0.75f); }
        Loot CreateBoxEndBonusLoot() { return CreateLoot(LootType.LowCoins, 0.75f); }
        Loot CreateSuperBoxBonusLoot() { return CreateLoot(LootType.LowCoins, 0.75f); }
        Loot CreateHurdleLoot() { return CreateLoot(LootType.LowCoins, 0.75f); }
        Loot CreateGauntletLoot() { return CreateLoot(LootType.LowCoins, 0.75f); }
        Loot CreateSuperBombLoot() { return CreateLoot(LootType.LowCoins, 0.75f); }
        Loot CreateTrialsLoot() { return CreateLoot(LootType.MediumCoins, 0.75f); }
        Loot CreateTrialsBonusLoot() { return CreateLoot(LootType.MediumCoins, 0.75f); }
        Loot CreateFirstLootRow() { return CreateLoot(LootType.MediumCoins, 0.75f); }
        Loot CreateSecondLootRow() { return CreateLoot(LootType.MediumCoins, 0.75f); }
    }
}
