/*
 * Declares two contracts: a per-frame action that is updated and drawn with elapsed time and
 * exposes a completion flag, and a creature selector.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.Actions
{
    public interface IGameAction
    {
        bool IsComplete { get; }
        void Update(float elapsedTime);
        void Draw(float elapsedTime, SpriteBatch spriteBatch);
    }

	public interface IMonsterSelector
	{
	    /// <summary>
	    /// The chosen type arrives through the callback, and charging its cost is a separate call.
	    /// </summary>
	    void BeginSelectMonster(Action<SelsaVik.Objects.Mobs.CreatureFactory.CreatureType> callback);
        void PayCost(SelsaVik.Objects.Mobs.CreatureFactory.CreatureType type);
    }
}
