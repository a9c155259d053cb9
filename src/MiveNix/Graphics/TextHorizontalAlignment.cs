namespace MiveNix.Graphics
{
    /// <summary>
    /// Describes the available horizontal alignments for a TextComponent.
    /// </summary>
    public enum TextHorizontalAlignment
    {
        /// <summary>
        /// Center is the first member, so it is the default value.
        /// </summary>
        Center,
        Left, 
        Right        
    }
}
