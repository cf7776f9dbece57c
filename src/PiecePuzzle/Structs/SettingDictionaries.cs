/*
 * Declares serializable setting containers. Each dictionary subclass fixes
 * SerializableDictionary's key and value types: grid color type to color lists, group number to
 * color, stage color type to text color and particle material or to frame lists, and string to
 * collection data lists.
 */
using System;
using System.Collections.Generic;
using PiecePuzzle.Sdb;
using UnityEngine;

namespace PiecePuzzle.Structs
{
    // 그리드 색 종류별 4 단계 색
    [Serializable]
    public class GridColorInfos
    {
        public List<Color> colors = new List<Color>();
    }

    [Serializable]
    public class GridColorDictionary : SerializableDictionary<GridColorType, GridColorInfos>
    {
    }

    // 에디터용 그룹 색
    [Serializable]
    public class GroupColorDictionary : SerializableDictionary<int, Color>
    {
    }

    // 스테이지 테마 색
    [Serializable]
    public class StageColorInfos
    {
        public Color textColor;
        public Material _particleMaterial;
    }

    [Serializable]
    public class StageColorDictionary : SerializableDictionary<StageColorType, StageColorInfos>
    {
    }

    [Serializable]
    public class FrameDictionary : SerializableDictionary<StageColorType, FrameInfoList>
    {
    }

    [Serializable]
    public class CollectionDictionary : SerializableDictionary<string, CollectionDataList>
    {
    }
}
