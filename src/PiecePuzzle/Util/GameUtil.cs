/*
 * Static helpers for the puzzle. They build a grid object from its type, parse and print grid data
 * and gather cells into shape groups. They also hold small formatting and color rules shared by
 * screens, such as the level select title.
 */
using System;
using System.Collections.Generic;
using PiecePuzzle.Grid;
using PiecePuzzle.GSFU;
using PiecePuzzle.Structs;
using UnityEngine;
using RenneVio.Util;

namespace PiecePuzzle.Util
{
    public static class GameUtil
    {
        #region Grid

        public static ITriGrid InitGridByGridTypeOrNull(GridType gridType, StageGridData stageGridData)
        {
            switch (gridType)
            {
                case GridType.Triangle:
                    return new RightTriGrid(stageGridData);
                case GridType.Diamond:
                    return new DiaTriGrid(stageGridData);
                default:
                    // A grid type without a case here gives null, which callers must check.
                    return null;
            }
        }

        public static GridType ParseGridType(string gridType)
        {
            // A null or empty name falls back to Triangle. Any other name must match a GridType
            // member exactly, or Enum.Parse throws.
            if (string.IsNullOrEmpty(gridType))
                return GridType.Triangle;

            return (GridType)Enum.Parse(typeof(GridType), gridType);
        }

        public static string PointToString(Vector3Int point)
        {
            return $"({point.x}, {point.y}, {point.z})";
        }

        // 그룹 1부터 차례로, 그 그룹 삼각형들의 위치(인덱스 순). 쉐입 N = 그룹 N + 1
        public static List<List<Vector3Int>> StageToGroupList(ITriGrid grid)
        {
            var maxGroup = 0;
            // The first pass finds the largest group number, so the array below can be indexed by
            // group directly, with slot 0 unused.
            foreach (var point in grid)
            {
                maxGroup = Mathf.Max(maxGroup, point.group);
            }

            var groups = new List<Vector3Int>[maxGroup + 1];
            var idx = 0;
            // idx counts every cell, group 0 included, so it stays in step with the grid's own
            // cell order for GetCellPointByIdx.
            foreach (var point in grid)
            {
                if (point.group > 0)
                {
                    if (groups[point.group] == null)
                        groups[point.group] = new List<Vector3Int>();
                    groups[point.group].Add(grid.GetCellPointByIdx(idx));
                }
                idx++;
            }

            var groupList = new List<List<Vector3Int>>();
            // Missing group numbers leave no empty entry: with only groups 1 and 3 the result
            // holds two lists. A grid with no grouped cells gives an empty list.
            for (int group = 1; group <= maxGroup; group++)
            {
                if (groups[group] != null)
                    groupList.Add(groups[group]);
            }

            return groupList;
        }

        public static RightTriPoint[] PointJsonTo(string pointsJson)
        {
            return JsonUtility.FromJson<GridPointWrapper>(pointsJson).points;
        }

        #endregion

        #region Common

        // "XX"를 숫자로 바꾼다 (예: "Level XX")
        public static string ReplaceXX(string format, int value)
        {
            return format.Replace("XX", value.ToString());
        }

        public static StageColorType GetStageColor(int stageIdx)
        {
            // None은 잠긴 프레임용, 스테이지는 Yellow, Blue, Red, Purple 순으로 반복
            return (StageColorType)(stageIdx % 4 + 1);
        }

        public static float GetScaleMatch()
        {
            return DeviceUtil.GetScaleMatch();
        }

        #endregion
    }
}
