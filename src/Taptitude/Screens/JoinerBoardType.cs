/*
 * Three Joiner board kinds, named Equal, Less and More.
 */
namespace Taptitude.Screens
{
    public enum JoinerBoardType
    {
        Equal,
        Less,
        More
    }
}
