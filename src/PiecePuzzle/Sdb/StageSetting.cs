/*
 * Stores stage layouts as an editor asset and answers lookups by StageLevel. allStageList is
 * indexed first by stageIdx, then by levelIdx within a StageGridDataArray. A collection name is
 * mapped to a StageLevel by linear search, and that result feeds the grid lookup. Special-stage
 * flags sit in a bool array inside each stage's entry.
 */
using System.Collections.Generic;
using UnityEngine;
using PiecePuzzle.GSFU;
using PiecePuzzle.Structs;

namespace PiecePuzzle.Sdb
{
    [System.Serializable]
    public class StageGridDataArray
    {
        public StageGridData[] dataArray;
        /// <summary>
        /// Read-only indexer straight into dataArray, so an index outside 0..Count-1 throws.
        /// </summary>
        public StageGridData this[int idx] { get { return dataArray[idx]; } }
        public int Count { get { return dataArray.Length; } }

        public bool[] isSpecialStageArray;
    }

    [System.Serializable]
    public class CollectionStageData
    {
        public string name;
        public StageLevel sl;
    }

    [System.Serializable]
    public class CollectionStageDataList
    {
        public List<CollectionStageData> list;
    }

    [CreateAssetMenu(fileName = "StageSetting", menuName = "PiecePuzzle/StageSetting", order = 1)]
    public class StageSetting : ScriptableObject
    {
        public int specialStageInterval;
        public int stageCount;
        public bool isGeneralTest;
        public List<StageGridDataArray> allStageList = new List<StageGridDataArray>();
        public List<CollectionStageDataList> collectionStageAllList = new List<CollectionStageDataList>();
        public List<CollectionStageData> lastSpecialLevelList = new List<CollectionStageData>();

        public StageGridData GetStageGridDataBySL(StageLevel stageLevel)
        {
            // No bounds check, so an out-of-range stageIdx or levelIdx throws from the list or
            // array.
            return allStageList[stageLevel.stageIdx][stageLevel.levelIdx];
        }

        public StageGridData GetStageGridDataByCollectionName(string collectionName)
        {
            return GetStageGridDataBySL(GetCollectionStageLevel(collectionName));
        }

        public bool IsSpecialStage(StageLevel stageSl)
        {
            // The general-test switch makes every level non-special, ahead of all data checks.
            if (isGeneralTest == true)
                return false;

            // Indices beyond the stored stages or flags count as special instead of throwing: with
            // 3 stages, stageIdx 5 returns true.
            if (allStageList.Count <= stageSl.stageIdx)
                return true;

            if (allStageList[stageSl.stageIdx].isSpecialStageArray.Length <= stageSl.levelIdx)
                return true;

            return allStageList[stageSl.stageIdx].isSpecialStageArray[stageSl.levelIdx];
        }

        public StageLevel GetCollectionStageLevel(string collectionName)
        {
            // Search order is list order, so if a name appears more than once the first match
            // wins.
            foreach (var col in collectionStageAllList)
            {
                foreach (var data in col.list)
                {
                    if (data.name == collectionName)
                        return data.sl;
                }
            }

            // An unknown name falls back to new StageLevel(0, 0) rather than signalling a miss,
            // and GetStageGridDataByCollectionName then looks up that level.
            return new StageLevel(0, 0);
        }
    }
}
