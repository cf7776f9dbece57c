/*
 * Grid colors with explicit values, from None at 0 through DarkGreen at 20. Stored numbers
 * therefore stay the same if members are reordered, as long as each keeps its assigned value.
 */
using UnityEngine;

namespace PiecePuzzle.Structs
{
    [System.Serializable]
    public enum GridColorType
    {
        None = 0,
        Red = 1,
        Orange = 2,
        LightGreen = 3,
        DarkPurple = 4,
        LightSkyBlue = 5,
        DarkPink = 6,
        Purple = 7,
        Cyan = 8,
        LightPink = 9,
        Yellow = 10,
        MurkyYellow = 11,
        Navy = 12,
        SkyBlue = 13,
        DarkRed = 14,
        DarkBlue = 15,
        Emerald = 16,
        Blood = 17,
        WhiteGray = 18,
        Brown = 19,
        DarkGreen = 20,
    }
}
