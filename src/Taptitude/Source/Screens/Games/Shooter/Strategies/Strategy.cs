/*
 * Base class for shooter wave strategies: it stores the screen and leaves the Complete flag and
 * the Tick operation sequence to subclasses.
 */
using System.Collections.Generic;
using MiveNix;
using MiveNix.Core;
using Taptitude.Screens;
using Taptitude.Sprites;

namespace Taptitude.Source.Screens.Games.Shooter.Strategies
{
	public abstract class Strategy : IStrategy
	{
		private ShooterScreen screen;
		public ShooterScreen Screen { get { return screen; } }
		
		public Strategy(ShooterScreen screen)
		{ 
			this.screen = screen;
		}

		public abstract bool Complete { get; }
		public abstract IEnumerable<IOperation> Tick();
	}
}
