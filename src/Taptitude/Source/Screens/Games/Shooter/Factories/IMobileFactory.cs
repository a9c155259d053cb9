/*
 * Creates one shooter Mobile on each call.
 */
namespace Taptitude.Source.Screens.Games.Shooter.Factories
{
    public interface IMobileFactory
    {
        Mobile CreateMobile();
    }
}
