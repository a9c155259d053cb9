/*
 * Plays named sound effects by mapping each Audio value to an asset path and passing it, at full
 * volume, to a replaceable ISoundPlayer. Play needs LoadContent to have filled the map first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace SelsaVik.UI
{
	public class SoundFXPlayer
	{
		public enum Audio
		{
			DoorOpening,
			CoinGet,
			LevelUp,
			SpellEffect,
			Hurt
		}

		/// <summary>
		/// Can be swapped for another ISoundPlayer; the default one plays nothing.
		/// </summary>
		public ISoundPlayer Player = new DefaultSoundPlayer();

		private Dictionary<Audio, String> effects = new Dictionary<Audio, string>();

		public void LoadContent(ContentManager content)
		{
			effects[Audio.DoorOpening] = @"Sounds\DoorLock";
			effects[Audio.CoinGet] = @"Sounds\Coin";
			effects[Audio.LevelUp] = @"Sounds\LevelUp";
			effects[Audio.SpellEffect] = @"Sounds\Spell";
			effects[Audio.Hurt] = @"Sounds\Hurt";
		}

		public void Play(Audio effect)
		{
			// An effect with no path in the map throws a KeyNotFoundException, as happens before
			// LoadContent runs.
			Player.PlaySound(effects[effect], 1f);
		}

		class DefaultSoundPlayer : ISoundPlayer
		{
			public void PlaySound(string effect, float volume)
			{
				
			}
		}
	}
}
