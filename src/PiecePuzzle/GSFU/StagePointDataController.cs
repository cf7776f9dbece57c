/*
 * Reads and writes stage grid rows in the cloud sheet through CloudConnectorCore. To save, an
 * ITriGrid is flattened into a StageGridData whose point, shape and fake-shape lists are first
 * turned into JSON strings through the wrapper classes. CheckRowAndUpdateData looks the row up by
 * index, then creates it or rewrites it column by column. Every request first calls Listen, so the
 * single LoadedAndParseData handler gets the reply and routes it by query type to the stored
 * action. _tableName and currTableState are shared state: switching tables redirects all later
 * reads and writes.
 */
using System;
using System.Collections.Generic;
using PiecePuzzle.Logic;
using PiecePuzzle.Sdb;
using PiecePuzzle.StageBuild;
using UnityEngine;
using RenneVio;

namespace PiecePuzzle.GSFU
{
    // csv파일을 sdb 로 바꾸기 위한 '데이터 포맷'
    [Serializable]
    public class StageGridData
    {
        public int index; // StageInfo(stage grid)전용 index값
        public string stageName; // <- 테이블 작업자가 구분하기 쉽도록 만든 name
        public int width; // 타일의 가로
        public int height; // 타일의 세로
        public string difficulty = "None"; // 타일 난이도

        public string points; // GridPoint의 points -> 'JSON화'  

        public string shapeTrss; // ShapeTrs Info List -> 'List 타입' -> Json화

        public string gridType; // Grid의 타입에 대한 할당 -> 'Enum 타입'

        /// 페이크 모형들
        public string fakeShapes;// FakeShapeInfo List -> 'List 타입' -> Json화

        public string checkDone = "None";
    }

    // json화 시키기 위한 배열화(points, shapeTrss 를 이러한 포맷으로 전환)
    public class GridPointWrapper
    {
        /// <summary>
        /// Wrapping the array in a class lets JsonUtility write it as a named field, since it does
        /// not serialize a bare array at the top level.
        /// </summary>
        public RightTriPoint[] points;
    }
    public class ShapeTrsWrapper
    {
        public ShapeTrsInfo[] shapes;
    }
    public class FakeShapeWrapper
    {
        public FakeShapeInfo[] fakeShapeInfos;
    }

    // 현재 테이블 작업시 쓰는 기본 포맷
    public static class StageInfoSheetUtil
    { 
        /// <summary>
        /// This is the default table. LoadAllStagesAtTable overwrites it, and after that LoadStage,
        /// AddStage and UpdateStage also address the new table.
        /// </summary>
        static string _tableName = "StageInfo";
        /// <summary>
        /// Remembered so that UpdatededData can reload the same kind of table after a write.
        /// </summary>
        public static TableState currTableState;
        public static bool isLoading = false;
        public static int difficultyIdx = 0; // 난이도 인덱스 > 0이 이지, 1이 보통, 2가 어려움

        public static System.Action<StageGridData> _loadObjectAction;
        /// <summary>
        /// Public and set from outside; the getTable branch invokes it only when it is non-null.
        /// </summary>
        public static System.Action<StageGridData[]> _loadAllStagesAction;
        /// <summary>
        /// Receives the StageInfo and SpecialStageInfo table lists from a getAllTables reply;
        /// LoadAllTables sets it.
        /// </summary>
        static System.Action<List<StageGridDataArray>, List<StageGridDataArray>> _loadAllTableAction;

        // 응답은 요청한 유틸만 받는다
        static void Listen()
        {
            // Clearing first leaves exactly one handler attached, so neither CollectionSheetUtil's
            // handler nor a duplicate of this one also runs on a reply.
            CloudConnectorCore.processedResponseCallback.RemoveAllListeners();
            CloudConnectorCore.processedResponseCallback.AddListener(LoadedAndParseData);
        }

        public static void CheckRowAndUpdateData(Grid.ITriGrid saveGrid)
        {
            Debug.Log("Save TO Sheet~~!");
            // The lookup is asynchronous, so the choice between add and update is made in the
            // callback once the row query returns; null means no row has this index.
            LoadStage(saveGrid.stageIdx, (stageData) =>
            {
                if (stageData == null)
                {
                    Debug.Log("ADD~~");
                    AddStage(saveGrid);
                }
                else
                {
                    Debug.Log("Update~~");
                    UpdateStage(saveGrid);
                }
            });

        }

        public static void AddStage(Grid.ITriGrid saveGrid)
        {
            // Each list becomes a JSON string so it fits in a single text cell. The whole record
            // is then serialized again, which gives JSON nested inside string fields.
            GridPointWrapper pointWrapper = new GridPointWrapper
            {
                points = saveGrid.points
            };
            ShapeTrsWrapper shapeTrsWrapper = new ShapeTrsWrapper
            {
                shapes = saveGrid.shapeTrsInfoList.ToArray()
            };

            FakeShapeWrapper fakeShapeWrapper = new FakeShapeWrapper
            {
                fakeShapeInfos = saveGrid.fakeShapeInfoList.ToArray()
            };

            // JSON 형식으로 변환
            StageGridData newStage = new StageGridData
            {
                index = saveGrid.stageIdx,
                stageName = saveGrid.stageName,
                width = saveGrid.width,
                height = saveGrid.height,
                difficulty = saveGrid.difficulty,
                points = JsonUtility.ToJson(pointWrapper),
                shapeTrss = JsonUtility.ToJson(shapeTrsWrapper),
                gridType = saveGrid.gridType.ToString(),
                fakeShapes = JsonUtility.ToJson(fakeShapeWrapper),
                checkDone = saveGrid.checkDone,
            };

            string saveData = JsonUtility.ToJson(newStage);

            Listen();
            // This is raised after the request and cleared by LoadedAndParseData or UpdatededData.
            isLoading = true;
            CloudConnectorCore.CreateObject(saveData, tableName: _tableName, isDebug: false); 
        }

        public static void UpdateStage(Grid.ITriGrid saveGrid)
        {
            // JSON 형식으로 변환
            string tempPoints = JsonUtility.ToJson(new GridPointWrapper { points = saveGrid.points });
            string tempShapes = JsonUtility.ToJson(new ShapeTrsWrapper { shapes = saveGrid.shapeTrsInfoList.ToArray() });
            string tempFakes = JsonUtility.ToJson(new FakeShapeWrapper { fakeShapeInfos = saveGrid.fakeShapeInfoList.ToArray() });

            // index 확인 후.
            string stageIdx = saveGrid.stageIdx.ToString();

            Listen();
            // Each column is written by its own request, matching the row whose index column
            // equals stageIdx. The nine calls cover every StageGridData field except index.
            CloudConnectorCore.UpdateObjects(tableName: _tableName, fieldName: "index", fieldValue: stageIdx, columnName: "stageName", fieldValueResult: saveGrid.stageName, isDebug: false);
            CloudConnectorCore.UpdateObjects(tableName: _tableName, fieldName: "index", fieldValue: stageIdx, columnName: "width", fieldValueResult: saveGrid.width.ToString(), isDebug: false);
            CloudConnectorCore.UpdateObjects(tableName: _tableName, fieldName: "index", fieldValue: stageIdx, columnName: "height", fieldValueResult: saveGrid.height.ToString(), isDebug: false);
            CloudConnectorCore.UpdateObjects(tableName: _tableName, fieldName: "index", fieldValue: stageIdx, columnName: "difficulty", fieldValueResult: saveGrid.difficulty.ToString(), isDebug: false);
            CloudConnectorCore.UpdateObjects(tableName: _tableName, fieldName: "index", fieldValue: stageIdx, columnName: "points", fieldValueResult: tempPoints, isDebug: false);
            CloudConnectorCore.UpdateObjects(tableName: _tableName, fieldName: "index", fieldValue: stageIdx, columnName: "shapeTrss", fieldValueResult: tempShapes, isDebug: false);
            CloudConnectorCore.UpdateObjects(tableName: _tableName, fieldName: "index", fieldValue: stageIdx, columnName: "gridType", fieldValueResult: saveGrid.gridType.ToString(), isDebug: false);
            CloudConnectorCore.UpdateObjects(tableName: _tableName, fieldName: "index", fieldValue: stageIdx, columnName: "fakeShapes", fieldValueResult: tempFakes, isDebug: false);
            CloudConnectorCore.UpdateObjects(tableName: _tableName, fieldName: "index", fieldValue: stageIdx, columnName: "checkDone", fieldValueResult: saveGrid.checkDone, isDebug: false);
            
            // It is raised once, after all nine requests have been issued.
            isLoading = true;
        }

        public static void LoadStage(int searchIdx, Action<StageGridData> loadObjectAction)
        { 
            Listen();
            // The index is matched as text, so stage 12 is looked up as "12".
            CloudConnectorCore.GetObjectsByField(_tableName, "index", searchIdx.ToString(), isDebug: false); 
            _loadObjectAction = null;
            // The action is kept in a shared field, so a second LoadStage before the reply
            // replaces it and only the newer callback runs.
            _loadObjectAction = loadObjectAction;

            isLoading = true;
        }

        public static void LoadStage(string searchName, Action<StageGridData> loadObjectAction)
        {
            Listen();
            // This is the same lookup keyed on the stageName column; if several rows match, the
            // reply handler uses only the first.
            CloudConnectorCore.GetObjectsByField(_tableName, "stageName", searchName, isDebug: false); 
            _loadObjectAction = null;
            _loadObjectAction = loadObjectAction;

            isLoading = true;
        }


        public static void LoadAllStagesAtTable(TableState tableState)
        { 
            // The table name is built from the enum name and difficultyIdx; for example, StageInfo
            // with difficultyIdx 1 gives "StageInfo_1".
            _tableName = tableState + "_" + difficultyIdx;
            currTableState = tableState;

            Listen();
            CloudConnectorCore.GetTable(_tableName, isDebug: false);
            isLoading = true;
        }

        public static void LoadAllStagesAtTable(TableState tableState, int stageIdx)
        { 
            // This overload uses its second argument as the suffix. currTableState keeps only the
            // enum, so a reload from UpdatededData goes back to the difficultyIdx suffix.
            _tableName = tableState + "_" + stageIdx;
            currTableState = tableState;

            Listen();
            CloudConnectorCore.GetTable(_tableName, isDebug: false);
            isLoading = true;
        }

        public static void LoadAllTables(Action<List<StageGridDataArray>, List<StageGridDataArray>> loadAllTableAction)
        {
            _loadAllTableAction = null;
            _loadAllTableAction = loadAllTableAction;

            Listen();
            CloudConnectorCore.GetAllTables(isDebug: false);
            isLoading = true;
        }

        public static void LoadedAndParseData(CloudConnectorCore.QueryType query,
                                              List<string> objTypeNames,
                                              List<string> jsonData)
        {
            Debug.Log("LOADED AND PARSE DATA!");
            isLoading = false;

            switch (query)
            {
                case CloudConnectorCore.QueryType.getObjects:
                    // An empty JSON array means no row matched. The callback then receives null,
                    // which CheckRowAndUpdateData treats as a new stage.
                    if (jsonData[0] == "[]")
                    {
                        _loadObjectAction.Invoke(null);
                        break;
                    }

                    // Only the first matching row is passed on.
                    StageGridData loadObject = GSFUJsonHelper.JsonArray<StageGridData>(jsonData[0])[0];

                    _loadObjectAction.Invoke(loadObject);
                    break;
                case CloudConnectorCore.QueryType.getTable:
                    // The payload is parsed even when no _loadAllStagesAction is set; the array is
                    // then discarded.
                    var loadAllData = GSFUJsonHelper.JsonArray<StageGridData>(jsonData[0]);

                    if (_loadAllStagesAction != null)
                    {
                        _loadAllStagesAction.Invoke(loadAllData);
                    }

                    break;

                case CloudConnectorCore.QueryType.getAllTables:
                    List<StageGridDataArray> stageTables = new List<StageGridDataArray>();
                    List<StageGridDataArray> specialStageTables = new List<StageGridDataArray>();

                    // objTypeNames and jsonData run in parallel: the table name at a position
                    // belongs to the JSON at the same position. Tables keep that order.
                    for(int count = 0; count < objTypeNames.Count; ++count)
                    {
                        var tableName = objTypeNames[count];
                        // The prefix before the first underscore picks the list. For example,
                        // "SpecialStageInfo_2" splits into SpecialStageInfo and 2 and goes to
                        // specialStageTables. Names with any other prefix are parsed but dropped.
                        string[] tableInfo = tableName.Split('_');

                        var allTables = GSFUJsonHelper.JsonArray<StageGridData>(jsonData[count]);

                        if (tableInfo[0] == TableState.StageInfo.ToString())
                        {
                            stageTables.Add(new StageGridDataArray { dataArray = allTables });
                        }
                        else if (tableInfo[0] == TableState.SpecialStageInfo.ToString())
                        {
                            specialStageTables.Add(new StageGridDataArray { dataArray = allTables });
                        }
                    }

                    _loadAllTableAction.Invoke(stageTables, specialStageTables);

                    break;
            }
        }

        /// <summary>
        /// Handles a finished write. On error it logs the message and stops; on success it reloads
        /// the current table kind with the difficultyIdx suffix.
        /// </summary>
        public static void UpdatededData(string message, bool isError)
        {
            isLoading = false;
            if (isError)
            {
                Debug.LogError(message);
                return;
            }

            LoadAllStagesAtTable(currTableState);
        }

    }
}
