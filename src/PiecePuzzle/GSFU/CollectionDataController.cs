/*
 * Fetches the whole "Quest" sheet through CloudConnectorCore and hands its rows to
 * loadAllCollectionsAction as CollectionDownData records. LoadAllCollections swaps every listener
 * on the shared processedResponseCallback for LoadedAndParseData, requests the table and raises
 * isLoading. The reply clears isLoading and, only for a table query, parses the payload. Because
 * the callback is shared, a later request from StageInfoSheetUtil takes the reply away from this
 * one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PiecePuzzle.GSFU
{
    [Serializable]
    public class CollectionDownData
    {
        public string category;
        public string name;
        public float stageScale;
        public string stageOffset;
        public int frameIndex;
        public float collectionScale;
        public string collectionOffset;
        public string detailOffset;
    }

    public static class CollectionSheetUtil
    {
        static string _tableName = "Quest";

        public static bool isLoading = false;

        public static System.Action<CollectionDownData[]> loadAllCollectionsAction;

        public static void LoadAllCollections()
        {
            // 응답은 요청한 유틸만 받는다
            CloudConnectorCore.processedResponseCallback.RemoveAllListeners();
            CloudConnectorCore.processedResponseCallback.AddListener(LoadedAndParseData);
            CloudConnectorCore.GetTable(_tableName, isDebug: false);
            isLoading = true;
        }

        public static void LoadedAndParseData(CloudConnectorCore.QueryType query,
                                              List<string> objTypeNames,
                                              List<string> jsonData)
        {
            isLoading = false;

            switch (query)
            {
                //get table data
                case CloudConnectorCore.QueryType.getTable:
                    // Only jsonData[0] is read, which is the payload of the single table
                    // requested.
                    var loadAllData = GSFUJsonHelper.JsonArray<CollectionDownData>(jsonData[0]);

                    // 컬렉션 전체 데이터 로드 시 처리
                    if (loadAllCollectionsAction != null)
                    {
                        loadAllCollectionsAction.Invoke(loadAllData);
                    }

                    break;

                // get data or update data
                case CloudConnectorCore.QueryType.getObjects:
                    // Replies of other query types only clear isLoading here.
                    break;
                case CloudConnectorCore.QueryType.getAllTables:
                    break;
            }
        }

    }
}
