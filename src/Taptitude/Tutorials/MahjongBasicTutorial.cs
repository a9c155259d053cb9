/*
 * Defines the Mahjong tutorial. Three messages state the tile-selection rules. Two goals on the
 * same "TileCleared" key then ask the player to clear tiles twice, the second time for a higher
 * score, before a closing message and the finish step. Begin is an iterator, so its textures load
 * only as each step is reached.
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
	public class MahjongBasicTutorial : TutorialBase
	{
		public MahjongBasicTutorial (GameEngine game) : base(game)
		{
			this.Scope = "mahjong";
			this.SerializeName = "MahjongBasicTutorial";
			this.DisplayName = "Mahjong: Basic";
		}
		public override Frame GetIcon(ContentManager content)
		{
			// This is the same texture path that Begin's first three messages use.
			return new Frame(content.Load<Texture2D>("Icons\\Levels\\mahjong"));
		}
		public override IEnumerable<IOperation> Begin(ContentManager content)
		{
			yield return TutorialOps.LoadGameState(this.Scope, "GameStart", true);
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\mahjong")), "Mahjong is a puzzle game where you try to clear the board.", "Tutorial", "Next");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\mahjong")), "You can't select tiles that have tiles on top of them.", "Tutorial", "Next");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\Levels\\mahjong")), "You can't select tiles that have tiles to the left and right.", "Tutorial", "Next");
			yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>("Images\\Cards\\MahjongTile")), "TileCleared", "Clear a set of tiles!");
			// Uses the check icon instead of the level icon to mark success after the first goal.
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\check")), "Good Job! The quicker you get a match, the more points you get.", "Tutorial", "Next");
			// Reuses the "TileCleared" key and the tile icon. Only the prompt tells this goal
			// apart from the previous one, since no score threshold is passed.
			yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>("Images\\Cards\\MahjongTile")), "TileCleared", "Try to score higher points this time!");
			yield return TutorialOps.Message(new Frame(content.Load<Texture2D>("Icons\\howtoplay")), "If you run out of possible moves, the game is over.. good luck!", "Tutorial", "Next");
			yield return TutorialOps.Finish(new Frame(content.Load<Texture2D>("Icons\\star")), "Congratulations, you completed the tutorial.  Keep clearing tiles until they are all gone.");
		}
	}
}
