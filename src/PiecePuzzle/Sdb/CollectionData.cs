/*
 * Holds serializable layout data for one collection: a name, a frame index, and separate scale and
 * offset values for the stage-select and collection screens, with CollectionDataList wrapping a
 * list of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PiecePuzzle.Sdb
{
    [Serializable]
    public class CollectionData
    {
        public string name;
        public int frameIndex;

        // 스테이지 선택 화면
        public float stageScale = 1f;
        public Vector2 stageOffset;

        // 컬렉션 화면
        public float collectionScale = 1f;
        public Vector2 collectionOffset;
        public Vector2 collectionDetailVec;
    }

    [Serializable]
    public class CollectionDataList
    {
        public List<CollectionData> collectionDatas = new List<CollectionData>();
    }
}
