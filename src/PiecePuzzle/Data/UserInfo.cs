/*
 * Serializable save data. UserInfo holds coins, the ad-removal flag, sound toggles, stage progress
 * and collected items by category. AdInfo holds the time when the free coin banner may show again.
 */
using System;
using System.Collections.Generic;
using PiecePuzzle.Sdb;
using PiecePuzzle.Structs;

namespace PiecePuzzle.Data
{
    [Serializable]
    public class UserInfo
    {
        public int coin;
        public bool isRemovedAd;
        /// <summary>
        /// Sound is on by default for a newly created object.
        /// </summary>
        public bool isBgmOn = true;
        public bool isSfxOn = true;

        // 스테이지 진행
        public StageLevel lastStageLevel;
        public int showHintGroups;
        public int clearLevels;
        public bool isPlayedTutorial;
        public bool isPlayedHintTuto;

        // 컬렉션 (카테고리 -> 얻은 컬렉션), -1 = 새로 얻은 컬렉션 없음
        public int collectionStartIdx = -1;
        /// <summary>
        /// Maps a category name to the collection entries owned in it.
        /// </summary>
        public IDictionary<string, List<CollectionStageData>> collectionDic = new Dictionary<string, List<CollectionStageData>>();

        /// <summary>
        /// Entries are matched by name only, so two entries with the same name count as the same
        /// item.
        /// </summary>
        public CategoryHaveState IsHaveCollection(string category, CollectionStageData data)
        {
            if (!collectionDic.ContainsKey(category))
            {
                // An unknown category is reported separately from a known category that lacks this
                // item.
                return CategoryHaveState.NoHaveCategory;
            }

            if (!collectionDic[category].Exists(have => have.name == data.name))
            {
                return CategoryHaveState.NoHaveCollection;
            }

            // Returned as soon as the named entry is found in the category.
            return CategoryHaveState.HaveAll;
        }
    }

    [Serializable]
    public class AdInfo
    {
        // MP 무료 코인 배너를 다시 보여줄 수 있는 시간
        public string resetMpCoinTime;
    }
}
