using GarmeRen;
using GarmeRen.Ads;
using PiecePuzzle;
using PiecePuzzle.Base;
using PiecePuzzle.Manager;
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
