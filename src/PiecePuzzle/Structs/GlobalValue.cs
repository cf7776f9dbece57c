using PiecePuzzle.UI.Popup;
using UnityEngine;

namespace PiecePuzzle.Structs
{
    /// <summary>
    /// 화면, 팝업 사이에 주고받는 전역 값
    /// </summary>
    public static class GlobalValue
    {
        public static Mesh sharedTriangleMesh;

        // 개발용
        public static bool isTestMode;

        // 선택한 스테이지, 레벨
        public static StageLevel selectSL;
        public static bool isUserLastStage;
        public static int currLevelGetCoins;

        // 컬렉션
        public static CollectionInfo getNewCollectionFrameInfo;
        public static CollectionDetailFrameInfo collectionDetailFrameInfo;
        public static string completeCategory;
        public static int completeCategoryCoin;
    }
}
