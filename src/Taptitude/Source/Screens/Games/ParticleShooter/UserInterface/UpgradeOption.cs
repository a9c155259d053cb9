/*
 * An upgrade choice that pairs display text and an icon frame with a ResourceRequirement. The
 * values are set once in the constructor and exposed only through read-only properties.
 */
using MiveNix.Screens;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using MiveNix.Core;
using Taptitude.Upgrades;

namespace Taptitude.Source.Screens.Games.ParticleShooter.UserInterface
{
	public class UpgradeOption
	{
		string text;
		public string Text
		{
			get { return this.text; }
		}

		Frame icon;
		public Frame Icon
		{
			get { return this.icon; }
		}

		ResourceRequirement resourceRequirement;
		public ResourceRequirement ResourceRequirement
		{
			get { return this.resourceRequirement; }
		}

		public UpgradeOption(string text, Frame icon, ResourceRequirement resourceRequirement)
		{
			this.text = text;
			this.icon = icon;
			this.resourceRequirement = resourceRequirement;
		}
	}
}
