/*
 * Describes one icon entry: a required name plus optional text, grouping, a value, an image path
 * and unlock requirements. It is visible by default, and Requirements stays null until it is
 * assigned.
 */
using System.Collections.Generic;
using Taptitude.Upgrades;
using MiveNix.Util;

namespace Taptitude.Descriptors
{
    public class IconDescriptor
    {
        public IconDescriptor(string name)
        {
            Name = name;
            IsVisible = true;
        }

        public string Name { get; private set; }

        public string Description { get; set; }

        public string CollapseName { get; set; }

        public string GroupName { get; set; }

        public int Value { get; set; }

        public string IconPath { get; set; }

        public bool IsVisible { get; set; }

        public bool IsHashValue { get; set; }

        public List<Requirement> Requirements { get; set; }
    }
}
