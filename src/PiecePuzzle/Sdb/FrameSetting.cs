/*
 * Editor asset for frame art: FrameSetting holds one FrameDictionary, while FrameInfo and
 * FrameInfoList are serializable groupings of frame sprites, the latter adding a hanger sprite.
 */
using PiecePuzzle.Structs;
using UnityEngine;

namespace PiecePuzzle.Sdb
{
    [System.Serializable]
    public class FrameInfo
    {
        public Sprite[] frameSprites;
    }

    [System.Serializable]
    public class FrameInfoList
    {
        public FrameInfo[] frameInfos;
        public Sprite hanger;
    }

    [CreateAssetMenu(fileName = "FrameSetting", menuName = "PiecePuzzle/FrameSetting", order = 1)]
    public class FrameSetting : ScriptableObject
    {
        public FrameDictionary frameDictionary;
    }
}
