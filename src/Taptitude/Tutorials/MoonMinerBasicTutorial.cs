/*
 * Scripts the Moon Miner basic tutorial as an ordered list of steps. It first loads the mine's
 * tutorial state, then alternates paused messages with unpaused goals that each end when the game
 * reports a named event. The steps walk the player from entering the mine through flying, finding,
 * digging out, collecting and turning in a gem. The constructor sets the scope and names, GetIcon
 * supplies the selection icon, and Begin yields the steps one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Input;
using MiveNix.Util;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Layout;
using Taptitude.Screens;

namespace Taptitude.Tutorials
{
    public class MoonMinerBasicTutorial : TutorialBase
    {
        /// <summary>
        /// This is the key of this tutorial within the serialized tutorial dictionary.
        /// </summary>
        public MoonMinerBasicTutorial(GameEngine game) : base(game)
        {
            // Begin passes Scope to LoadGameState as the game argument, so changing it changes
            // which game's state the tutorial loads.
            Scope = "moonminer";
            SerializeName = "MoonMinerBasicTutorial";
            DisplayName = "Moon Miner: Basic";
        }

        /// <summary>
        /// Icon displayed in the buttons used to select tutorials
        /// </summary>
        public override Frame GetIcon(ContentManager content)
        {
            return new Frame(content.Load<Texture2D>(@"Icons\Levels\moonminer"));
        }

        /// <summary>
        /// Begin is an iterator, so nothing runs until the caller asks for the next step, and each
        /// texture loads only when its step is reached. A step ends only once its event has fired
        /// and the elapsed time passed to it has run down a timer of 1. For example, a Next press
        /// after 0.4 still waits 0.6 more.
        /// </summary>
        public override IEnumerable<IOperation> Begin(ContentManager content)
        {
            // Waits until the tutorial service reports the MoonMinerTutorial state loaded;
            // abortTutorialIfExit is left at its default of true.
            yield return TutorialOps.LoadGameState(Scope, "MoonMinerTutorial");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Icons\Levels\moonminer")),
                "In this game, you are a Space Miner who lands on moons and mines them for gemstones.",
                "Tutorial", "Next");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Icons\Levels\moonminer")),
                "This is the main menu. From here you can either enter your existing mine, or abandon it (and get a new one).",
                "Tutorial", "Next");

            // Goal steps leave the game unpaused so the player can act, and offer a Hide button
            // that only hides the dialog; this step ends when the LevelStart event arrives.
            yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>(@"Icons\Levels\moonminer")), "LevelStart", "Tap 'Enter the Mine' to begin to mine your current moon.");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\ship")),
                "This is your ship. Return to it to refill your energy, fuel and oxygen.",
                "Tutorial", "Next");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\ship")),
                "You must also return here to drop off gems that you mine out of the moon.",
                "Tutorial", "Next");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\flying")),
                "Right now, you are in Movement Mode. Just tap and hold in the direction you want to walk, jump, or fly there.",
                "Tutorial", "Next");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\fueltank")),
                "Be aware that using your jet-pack uses fuel. Return to the ship to recharge fuel.",
                "Tutorial", "Next");

            yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\flying")), "AwayFromShip", "Try flying away from the ship, a little bit.");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\airtank")),
                "Be aware that being away from the ship uses oxygen. Return to the ship to recharge oxygen.",
                "Tutorial", "Next");

            // AtShip ends this goal and another one below. Each goal hooks a fresh handler with
            // its own fired flag, so only an AtShip event reported after that goal starts
            // completes it.
            yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\flying")), "AtShip", "Get back ot the ship and land at the door.");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\treasure")),
                "You will also want to return to the ship to turn in gems.",
                "Tutorial", "Next");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\helmet")),
                "Your radar determines how far away your miner can detect gems. This glowing area gets smaller as you go deeper in the mine.",
                "Tutorial", "Next");

            // The gem steps run in a fixed order: GemFound, DisintigrationMode, GemReleased,
            // GemCollected, then AtShip. Each waits for its own event before the next instruction
            // appears.
            yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\treasure")), "GemFound", "Use your radar to find a gem.");

            yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\digging")), "DisintigrationMode", "Switch to Digging Mode by tapping this icon (above ENGY).");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\digging")),
                "While in this mode, tap and hold in a direction to shoot a disintegration laser. Use this to dig.",
                "Tutorial", "Next");

            yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\digging")), "GemReleased", "Use your disintigration ray to dig into the moon, releasing the gem."); 
            
            yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\treasure")), "GemCollected", "Collect the gem.");

            yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>(@"Images\MoonMiner\icons\flying")), "AtShip", "Get back ot the ship and turn in your gem.");

            // Finish is a message with the header Tutorial Finished and a Complete button; like
            // any message, it ends when that button is pressed.
            yield return TutorialOps.Finish(new Frame(content.Load<Texture2D>(@"Icons\star")),
                "Congratulations, you completed the tutorial.  Keep digging.");
        }
    }
}
