using System.Collections.Generic;
using MiveNix.Graphics;
using MiveNix;

namespace Taptitude.Screens
{
    public class SummonCategory
    {
        private string text;
        /// <summary>
        /// The text that will be shown in the window when the summon icon is selected on the category window.
        /// </summary>
        public string Text
        {
            get { return text; }
        }

        private Frame icon;
        /// <summary>
        /// The icon that will be shown on the category window.
        /// </summary>
        public Frame Icon
        {
            get { return icon; }
        }

        /// <summary>
        /// The getter hands out this same list and it is never replaced, so callers add options
        /// through it; it starts empty rather than null so reading it before anything is added is
        /// allowed.
        /// </summary>
        private List<SummonOption> options = new List<SummonOption>();
        /// <summary>
        /// Options shown in the category's window
        /// </summary>
        public List<SummonOption> Options
        {
            get { return options; }
        }

        /// <summary>
        /// Text and icon are set only here, with no setters, and are stored as given without null
        /// checks.
        /// </summary>
        public SummonCategory(string text, Frame icon)
        {
            this.text = text;
            this.icon = icon;
        }
    }
}
