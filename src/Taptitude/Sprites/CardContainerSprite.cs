/*
 * Abstract holder for an ordered list of cards, each also added to Children so it is drawn with
 * the container. AddCard, InsertCard and RemoveCard update both lists and then call the subclass's
 * ArrangeCards to lay the cards out. ClearCards removes the cards without rearranging.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public abstract class CardContainerSprite : FrameSprite
	{
		public CardContainerSprite ()
		{
			HitTestSkipChildren = true;
		}

		public int CardCount {
			get {
				return _cards.Count;
			}
		}

		public virtual void AddCard (CardSprite card)
		{
			_cards.Add (card);
			Children.Add (card);

			ArrangeCards ();
		}

		public virtual void InsertCard (CardSprite card, int idx)
		{
			_cards.Insert (idx, card);
			Children.Insert (idx, card);

			ArrangeCards ();
		}

		public virtual void ClearCards ()
		{
			foreach (CardSprite card in _cards) {
				Children.Remove (card);
			}
			_cards.Clear ();
		}

		public bool ContainsCard (CardSprite card)
		{
			return _cards.Contains (card);
		}

		/// <summary>
		/// Counts from the end of the list: with three cards, GetCard(0) returns _cards[2], the
		/// most recently appended one.
		/// </summary>
		public CardSprite GetCard (int idx)
		{
			return _cards [_cards.Count - 1 - idx];
		}

		public virtual void RemoveCard (CardSprite card)
		{
			_cards.Remove (card);
			Children.Remove (card);

			ArrangeCards ();
		}

		/// <summary>
		/// Base containers refuse every card and report their own Position as the attach point.
		/// </summary>
		public virtual bool TryAttach (CardSprite card, bool forceAttach)
		{
			return false;
		}

		public virtual Vector2 GetAttachPosition (Sprite sprite)
		{
			return Position;
		}

		protected abstract void ArrangeCards ();

		protected List<CardSprite> _cards = new List<CardSprite> ();
	}
}
