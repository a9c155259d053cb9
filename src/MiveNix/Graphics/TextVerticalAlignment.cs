namespace MiveNix.Graphics
{
    /// <summary>
    /// Describes the available vertical alignments for a TextComponent.
    /// </summary>
    public enum TextVerticalAlignment
    {
        /// <summary>
        /// Center is the first member, so it is the default value.
        /// </summary>
        Center,
        Top,
        Bottom
    }
}
