/*
 * Lists the three ad kinds: banner, interstitial and bannericon.
 */
using GarmeRen;
using PiecePuzzle;
using PiecePuzzle.Base;
using PiecePuzzle.Structs;
using UnityEngine;

namespace GarmeRen
{
    public enum MpAdType
    {
        banner,
        interstitial,
        bannericon,
    }
}
