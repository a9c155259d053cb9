/*
 * Shooter mob AI advanced with the engine's GameEngineTime.
 */
using MiveNix.Core;

namespace Taptitude.Source.Screens.Games.Shooter.AI
{
    public interface IMobAI
    {
        void Update(GameEngineTime time);
    }
}
