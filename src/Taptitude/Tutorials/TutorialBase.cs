/*
 * An abstract base that holds a tutorial's identity strings, progress flags and engine. Subclasses
 * set the strings in their constructors and supply an icon and a lazily enumerated step sequence.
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

namespace Taptitude.Tutorials
{
	public abstract class TutorialBase
	{
		public TutorialBase (GameEngine game)
		{
			this.Game = game;
			// IsNew starts true and HasCompleted defaults to false; both have public setters.
			this.IsNew = true;
		}

		public string Scope { get; protected set; }
		public string SerializeName { get; protected set; }
		public string DisplayName { get; protected set; }
		public bool HasCompleted { get; set; }
		public bool IsNew {get;set;}
		public GameEngine Game { get; private set; }
		public abstract Frame GetIcon (ContentManager content);
		public abstract IEnumerable<IOperation> Begin(ContentManager content);
	}
}
