/*
 * Scripts the Shape Ninja basic tutorial: it loads the GameStart state, then has the player cut
 * one shape and land a combo. Paused messages explain each goal and warn about bombs before the
 * finishing message.
 */
using System.Collections.Generic;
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
    public class ShapeNinjaBasicTutorial : TutorialBase
    {
        /// <summary>
        /// This is the key of this tutorial within the serialized tutorial dictionary.
        /// </summary>
        public ShapeNinjaBasicTutorial(GameEngine game) : base(game)
        {
            Scope = "shapeninja";
            SerializeName = "ShapeNinjaBasicTutorial";
            DisplayName = "Shape Ninja: Basic";
        }

        /// <summary>
        /// Icon displayed in the buttons used to select tutorials
        /// </summary>
        public override Frame GetIcon(ContentManager content)
        {
            return new Frame(content.Load<Texture2D>(@"Icons\Levels\shapeninja"));
        }

        /// <summary>
        /// Steps are yielded lazily, so each message or goal is built and its texture loaded only
        /// when the sequence reaches it.
        /// </summary>
        public override IEnumerable<IOperation> Begin(ContentManager content)
        {
            yield return TutorialOps.LoadGameState(Scope, "GameStart");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Icons\Levels\shapeninja")),
                "In Shape Ninja you must swipe the shapes before they fall off the screen.", "Tutorial", "Next");   
            
            // The game stays unpaused during this goal, and the step completes when the ShapeCut
            // event is reported.
            yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>(@"Icons\Levels\shapeninja")),
                "ShapeCut", "Use your finger to cut through a shape.");

            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Icons\Levels\shapeninja")),
                "Combos are worth more points.", "Tutorial", "Next");  
            
            // The header argument here is Good job!, shown right after the first cut goal
            // completes.
            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Icons\Levels\shapeninja")),
                "If you quickly swipe multiple shapes you'll get a combo.", "Good job!", "Next");

            // Completion rests only on the ShapeCombo event arriving; the combo size named in the
            // text is not checked here.
            yield return TutorialOps.Goal(new Frame(content.Load<Texture2D>(@"Icons\Levels\shapeninja")),
                "ShapeCombo", "Try to get a 3+ shape combo (or better).");       
            
            // The bomb warning has no matching goal, so the tutorial moves to Finish as soon as
            // Next is pressed.
            yield return TutorialOps.Message(new Frame(content.Load<Texture2D>(@"Icons\Levels\shapeninja")),
                "Watch out for bombs!  If you see a flashing oval, don't swipe it!", "Nice work!", "Next");

            yield return TutorialOps.Finish(new Frame(content.Load<Texture2D>(@"Icons\star")),
                "Congratulations, you completed the tutorial.  Keep cutting the shapes to get a crazy score!."); 
            
        }
    }
}
