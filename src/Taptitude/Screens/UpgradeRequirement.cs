/*
 * One upgrade requirement: whether it is met, its progress, its name and its icon.
 */
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    public struct UpgradeRequirement
    {
        public bool RequirementMet;
        public float RequirementProgress;

        public string Name;
        public Frame Icon;
    }
}
