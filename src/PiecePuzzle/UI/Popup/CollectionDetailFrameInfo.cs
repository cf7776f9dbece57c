/*
 * Carries sprites, grid data, scale, offset and particle material together, for example through
 * GlobalValue.collectionDetailFrameInfo.
 */
using PiecePuzzle.GSFU;
using UnityEngine;

namespace PiecePuzzle.UI.Popup
{
    /// <summary>
    /// 컬렉션 상세 팝업에 넘기는 정보
    /// </summary>
    public class CollectionDetailFrameInfo
    {
        public string collectionName;
        public Sprite[] frameSprites;
        public StageGridData gridData;
        public Sprite hanger;
        public float scale;
        public Vector2 offset;
        public Material mainParticleMat;
    }
}
