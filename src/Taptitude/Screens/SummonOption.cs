/*
 * Holds one summon choice: the display text, icon frame, creature type it creates and the resource
 * requirement it costs. The constructor sets all four values and the getter-only properties read
 * them back, so the choice stays fixed once built.
 */
using System;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Upgrades;
using SelsaVik.Objects.Mobs;

namespace Taptitude.Screens {
    public class SummonOption
    {
        private string text;
        private Frame icon;
        private CreatureFactory.CreatureType type;
        private ResourceRequirement resourceRequirement;

        public string Text { get { return text; } }
        public Frame Icon { get { return icon; } }
        public CreatureFactory.CreatureType Type { get { return type; } }
        public ResourceRequirement ResourceRequirement { get { return resourceRequirement; } }

        /// <summary>
        /// Arguments are stored as given, with no null checks.
        /// </summary>
        public SummonOption(string text, Frame icon, CreatureFactory.CreatureType type, ResourceRequirement resourceRequirement)
        {
            this.text = text;
            this.icon = icon;
            this.type = type;
            this.resourceRequirement = resourceRequirement;
        }
    }
}
