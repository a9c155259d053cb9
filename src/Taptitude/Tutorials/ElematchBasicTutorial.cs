/*
 * Builds the Elematch tutorial. Its steps explain swapping and matching, then set two goals that
 * also respond to mistaken swaps. Begin yields operations lazily and hands the tutorial service it
 * fetches to both mistake-aware goals. Their results are wrapped in BasicOps.SubSequence instead
 * of being yielded directly. Icon paths are built from Scope.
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
	public class ElematchBasicTutorial : TutorialBase
	{
		public ElematchBasicTutorial (GameEngine game) : base(game)
		{
			this.Scope = "elematch";
			this.SerializeName = "ElematchBasicTutorial";
			this.DisplayName = "Elematch: Basic";
		}
		public override Frame GetIcon(ContentManager content)
		{
			// With Scope set to "elematch" this loads "Icons\\Levels\\elematch", so renaming Scope
			// also changes the icon path here and throughout Begin.
			return new Frame(content.Load<Texture2D>("Icons\\Levels\\" + Scope));
		}
		public override IEnumerable<IOperation> Begin(ContentManager content)
		{
			// This runs on the first MoveNext, not when Begin is called, because Begin is an
			// iterator.
			var service = ServiceCache<TutorialService>.Get(Game);
			yield return TutorialOps.LoadGameState(this.Scope, "GameStart", true);

			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\" + Scope)), "In Elematch, you must drag elements to swap their positions.", "Tutorial", "Next");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\" + Scope)), "Line up 3 of the same element to make a match.", "Tutorial", "Next");
			// The mistake keys and messages are parallel one-element arrays: "NoMatch" at index 0
			// pairs with the message at index 0.
			yield return BasicOps.SubSequence(TutorialOps.GoalWithMistakes(service, new Frame(content.Load<Texture2D>("Icons\\Levels\\" + Scope)), "Match", "Try making a match by swapping elements.", new string[] { "NoMatch" }, new string[] { "That swap didn't make a match, try again." }));

			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\" + Scope)), "You get more points if you chain together matches into combos.", "Tutorial", "Next");
			yield return BasicOps.SubSequence(TutorialOps.GoalWithMistakes(service, new Frame(content.Load<Texture2D>("Icons\\Levels\\" + Scope)), "Combo", "Try getting a combo.", new string[] { "NoMatch" }, new string[] { "That swap didn't make a match, you need to make a match to form a combo." }));

			yield return TutorialOps.Finish(new Frame(content.Load<Texture2D>("Icons\\star")), "Congratulations, you completed the tutorial.  Keep swapping elements to get the best score EVER!.");
		}
	}
}
