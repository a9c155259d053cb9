/*
 * Plain data holder for a mission. It carries display text and an icon, an end time, the
 * reputation, class and element it asks for, and the MissionTrainingRequirement that holds its
 * rewards.
 */
using System;
using Microsoft.Xna.Framework;

namespace Taptitude.Dojomon
{
    public class Mission
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string[] Description { get; set; }
        public DateTime EndTime { get; set; }

        public string IconPath { get; set; }
        public Color IconColor { get; set; }

        public long RequiredReputation { get; set; }
        public DojomonType RequiredClass { get; set; }
        public DojomonElemental RequiredElement { get; set; }

        public MissionTrainingRequirement TrainingRequirement { get; set; }
    }
}
