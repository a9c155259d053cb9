/*
 * Lists platform features and behavior switches as enum values numbered from zero in declaration
 * order, Mouse through SetBackgroundThreadCulture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveNix.Core {
	public enum PlatformFeatures {
		Mouse,
		Keyboard,
		Accelerometer,
		Touch,
		Quit,
		ObfuscateStorage,
		Store,

		ClipTop80Pixels,
		CanUseTop80Pixels,
		ApplyMinimumAdSpaceBottom,
		Touch720pHack,
		SixtyFPS,
		SetBackgroundThreadCulture
	}
}
