/*
 * Holds the game's tunable values as an asset created from the editor's asset menu: default user
 * and ad data, hint cost, reward and price amounts, ad interval settings and development switches.
 * The fields are plain serialized data with no logic of their own, read by other code.
 */
using UnityEngine;
using PiecePuzzle.Data;
using PiecePuzzle.Structs;

namespace PiecePuzzle.Sdb
{
    [CreateAssetMenu(fileName = "CommonSetting", menuName = "PiecePuzzle/CommonSetting", order = 1)]
    public class CommonSetting : ScriptableObject
    {
        public UserInfo defualtUserInfo;
        public AdInfo defaultAdInfo;

        [Header("게임 수치")]
        public int hintCost;
        [Header("게임 보상 수치")]
        public int levelClearGetCoin;
        public int getCollectionCoin;
        public int categoryCompleteCoin;
        [Header("가격 관련")]
        public int[] coins;
        [Header("광고관련")]
        public int adReward;
        public int interInterval;
        public StageLevel interStartLevel;
        public IntervalInfo[] interIntervalStages;
        public int[] localPushDayIntervals;
        public int mpClickReward;
        public int mpCoinPacingMin;

        [Header("개발용")]
        public bool isAllDataRemove;
        public bool isTestMode;
        public bool isAdDebug;
        public bool isForTestFlight;
    }

    /// <summary>
    /// Serializable so that each entry of interIntervalStages can be edited as an array element in
    /// the inspector.
    /// </summary>
    [System.Serializable]
    public class IntervalInfo
    {
        public int intervalStartCount;
        public int interval;
    }
}
