/*
 * Declares an empty class with no members and no base type.
 */
namespace Zenrovan
{
    public class IMapStyle
    {
    }
}
