/*
 * Sets up the Memory Match tutorial, which teaches card flipping through two goals on the same
 * "CardFlipped" key, each followed by a message. After loading the scope's "GameStart" state,
 * Begin yields its operations lazily and ends with a finish step.
 */
using System;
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
	public class MemoryMatchBasicTutorial : TutorialBase
	{
		public MemoryMatchBasicTutorial (GameEngine game) : base(game)
		{
			this.Scope = "memorymatch";
			this.SerializeName = "MemoryMatchBasicTutorial";
			this.DisplayName = "Memory Match: Basic";
		}
		public override Frame GetIcon(ContentManager content)
		{
			return new Frame(content.Load<Texture2D>("Icons\\Levels\\memorymatch"));
		}
		public override IEnumerable<IOperation> Begin(ContentManager content)
		{
			// The first step passes the Scope set in the constructor, together with "GameStart"
			// and true.
			yield return TutorialOps.LoadGameState(this.Scope, "GameStart", true);
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\memorymatch")), "Memory Match is a great way to train your memory.", "Tutorial", "Next");
			// Goal steps use the blue card-back texture, while message steps show the level icon
			// or the check icon.
			yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>("Images\\Cards\\CardBack_Blue")), "CardFlipped", "Tap on a card to flip it.");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\check")), "The goal is to find another card that matches.", "Good job!", "Next");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\memorymatch")), "At first you'll have to guess where the matching card is.", "Tutorial", "Next");
			// This goal has the same key and icon as the first one; only the prompt text differs.
			yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>("Images\\Cards\\CardBack_Blue")), "CardFlipped", "Flip another card to try to find a matching pair.");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\memorymatch")), "Sometimes you'll get lucky, but usually you'll need to remember the cards for later.", "Good guess!", "Next");
			// The finish step uses the star icon, the same one the other tutorials pass to Finish.
			yield return TutorialOps.Finish(new Frame(content.Load<Texture2D>("Icons\\star")), "Congratulations, you completed the tutorial.  Keep flipping pairs of cards until you've found all the matches.");
		}
	}
}
