/*
 * Shop cell kinds: an AdRemove entry or a Coin entry.
 */
namespace PiecePuzzle.Structs
{
    public enum ShopCellType
    {
        AdRemove,
        Coin
    }
}
