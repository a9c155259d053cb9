/*
 * Pairs a tracked sound effect instance with the flags it was played with.
 */
using System;

namespace MiveNix.Audio
{
    public partial class SoundManager
    {
        struct SoundEffectData
        {
            public Microsoft.Xna.Framework.Audio.SoundEffectInstance Instance;
            public SoundEffectPlayFlags Flags;
        }
    }
}
