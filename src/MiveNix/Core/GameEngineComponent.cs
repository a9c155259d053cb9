/*
 * Base for engine components that keep a GameEngine reference and offer empty virtual Initialize,
 * Update and Draw hooks for subclasses. Dispose forwards to the protected Dispose(bool) in the
 * usual disposal pattern.
 */
using System;

namespace MiveNix.Core
{
    public class GameEngineComponent : IDisposable
    {
        public GameEngineComponent(GameEngine game)
        {
            Game = game;
        }

        public virtual void Initialize()
        {
            
        }

        public virtual void Update(GameEngineTime elapsedTime)
        {
            
        }

        public virtual void Draw(GameEngineTime elapsedTime)
        {
            
        }

        #region Properties

        public GameEngine Game { get; set; }

        #endregion

        #region IDisposable methods

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Overrides release their resources here; in this class only the public Dispose calls it,
        /// always passing true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        #endregion
    }
}
