/*
 * Anything whose selected state can be both read and set.
 */
namespace Taptitude.Sprites
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
