/*
 * Holds the settings of one game release: its ID, subtitle, version string, ad options, preview
 * flag, the volumes it contains and two theme colors. The constructor fixes the version and starts
 * with an empty volume list, which callers fill through Volumes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using MiveNix.Core;
using MiveNix.Layout;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Taptitude.Descriptors
{
    public class GameReleaseDescriptor
    {
        public GameReleaseDescriptor(string id, string subtitle)
        {
            GameID = id;
            SubTitle = subtitle;
            Volumes = new List<VolumeDescriptor>();
            Version = "11.61";
        }

        public bool IsPreview { get; set; }

        /// <summary>
        /// Linear search using string equality, which is ordinal and case-sensitive, returning on
        /// the first match. An empty Volumes list gives false.
        /// </summary>
        public bool ContainsVolume(string volumeID)
        {
            bool volumeExist = false;
            foreach (VolumeDescriptor vd in Volumes)
            {
                if (vd.ID == volumeID)
                {
                    volumeExist = true;
                    break;
                }
            }
            return volumeExist;
        }

        public string AdApplicationID { get; set; }

        public string GameID { get; private set; }

        public bool HasAds { get; set; }

        public string NagTip { get; set; }

        public string SubTitle { get; private set; }

        public string Version { get; private set; }

        public List<VolumeDescriptor> Volumes { get; private set; }

        /// <summary>
        /// Public fields that start from the UI control defaults and can be overridden for each
        /// release.
        /// </summary>
        public Color AccentColor = ZoomUIControl.DefaultSelectedColor;
        public Color LightTextColor = ZoomUIControl.DefaultItemColor;
    }
}
