/*
 * Plain data holder for one dojo's settings: name, icon path and tint, a Dojomon experience
 * min/max pair, a reputation threshold, reputation, coin and experience awards, and a list of
 * elementals, with no logic or validation.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Animation;
using Taptitude.Dojomon;

namespace Taptitude.Screens
{
    public class Dojo
    {
        public string Name { get; set; }
        public string IconPath { get; set; }
        public Color IconColor { get; set; }
        public int DojomonExperienceMin { get; set; }
        public int DojomonExperienceMax { get; set; }
        public long RequiredReputation { get; set; }
        public long ReputationAward { get; set; }
        public long CoinAward { get; set; }
        public long ExperienceAward { get; set; }
        public List<DojomonElemental> Elementals { get; set; }
    }
}
