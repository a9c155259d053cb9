/*
 * Sets up the coin-mining tutorial. The constructor fixes its scope, save name and title, GetIcon
 * supplies the level icon, and Begin lazily yields the tutorial's steps as operations. The steps
 * alternate between messages and goals, with a game-state load first and a finish step last.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Core;
using MiveNix;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Layout;
using Microsoft.Xna.Framework.Content;
using MiveNix.Util;
using MiveNix.Audio;

namespace Taptitude.Tutorials
{
	public class CoinMinerBasicTutorial : TutorialBase
	{
		public CoinMinerBasicTutorial (GameEngine game) : base(game)
		{
			// Begin also passes this value to LoadGameState as its first argument.
			this.Scope = "coinminer";
			this.SerializeName = "CoinMinerBasicTutorial";
			this.DisplayName = "Coin Miner: Basic";
		}
		public override Frame GetIcon(ContentManager content)
		{
			return new Frame(content.Load<Texture2D>("Icons\\Levels\\coinminer"));
		}
		/// <summary>
		/// Begin is an iterator, so nothing runs when it is called. Each texture loads only when
		/// the enumerator reaches the step that uses it, so a loading error shows up partway
		/// through the sequence rather than at the call.
		/// </summary>
		public override IEnumerable<IOperation> Begin(ContentManager content)
		{
			yield return TutorialOps.LoadGameState(this.Scope, "GameStart", true);
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\coinminer")), "Coin Miner is all about digging deep and uncovering loot.", "Tutorial", "Next");
			// There are two goals, keyed "CoinFound" and "TimerFound", and a message step follows
			// each one.
			yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>("Icons\\coin")), "CoinFound", "Tap below the miner to dig down.  Dig until you find a coin.");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\coin")), "By earning coins, you can buy upgrades.", "Good job!", "Next");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\reactiontime")), "When the game unpauses your time will be shown at the bottom of the screen.", "Tutorial", "Next");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\reactiontime")), "When time runs out, the game is over!", "Tutorial", "Next");
			yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>("Icons\\Levels\\reactiontime")), "TimerFound", "Try digging around until you find a timer. This will let you play longer.");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\reactiontime")), "Your play time has increased, so you can keep mining.", "Timer found!", "Next");

			yield return TutorialOps.Finish(new Frame(content.Load<Texture2D>("Icons\\star")), "Congratulations, you completed the tutorial.  Keep digging to see what other loot you can find.");
		}
	}
}
