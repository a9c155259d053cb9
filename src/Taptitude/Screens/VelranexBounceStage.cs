namespace Taptitude.Screens
{
    /// <summary>
    /// A Velranex Bounce stage: the height it applies to and the spawner used there.
    /// </summary>
    public struct VelranexBounceStage
    {
        public float Height;
        public PlatformSpawner Spawner;
    }
}
