/*
 * Loads ScriptableObject settings from Resources/Sdb by type name and caches them by type.
 * InitSdbManager reloads the five game settings. GetSdbOrNull answers from the cache or loads the
 * asset on first request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PiecePuzzle.Sdb;

namespace RenneVio.Sdb
{
    /// <summary>
    /// 설정 데이터(ScriptableObject) 관리. Resources/Sdb/{타입 이름} 에서 읽음
    /// </summary>
    public static class SdbManager
    {
        private const string SdbPath = "Sdb/";

        private static readonly Dictionary<Type, ScriptableObject> _sdbDic = new Dictionary<Type, ScriptableObject>();

        public static void InitSdbManager()
        {
            // Clearing first makes a repeat call reload every asset.
            _sdbDic.Clear();

            LoadSdb<CommonSetting>();
            LoadSdb<StageSetting>();
            LoadSdb<ColorSetting>();
            LoadSdb<CollectionSetting>();
            LoadSdb<FrameSetting>();
        }

        public static T GetSdbOrNull<T>() where T : ScriptableObject
        {
            if (_sdbDic.TryGetValue(typeof(T), out var sdb))
            {
                return (T)sdb;
            }

            return LoadSdb<T>();
        }

        private static T LoadSdb<T>() where T : ScriptableObject
        {
            var sdb = Resources.Load<T>(SdbPath + typeof(T).Name);
            // A missing asset logs an error and returns null without being cached, so each later
            // request tries to load it again.
            if (sdb == null)
            {
                Debug.LogError("Sdb is not found: " + SdbPath + typeof(T).Name);
                return null;
            }

            _sdbDic[typeof(T)] = sdb;
            return sdb;
        }
    }
}
