/*
 * Keeps the player's UserInfo and AdInfo as static caches that PreInit fills from PlayerPrefs,
 * falling back to the CommonSetting defaults. PreInit must run before the caches are read or
 * saved. The game changes the cached objects directly, and SaveUserCache or SaveAdCache writes
 * their current state back.
 */
using Newtonsoft.Json;
using PiecePuzzle.Sdb;
using UnityEngine;
using RenneVio.Sdb;

namespace PiecePuzzle.Data
{
    /// <summary>
    /// 유저 데이터 저장, 불러오기 (PlayerPrefs 에 JSON 으로 저장)
    /// </summary>
    public class GameDataManager
    {
        private static readonly GameDataManager _instance = new GameDataManager();
        public static GameDataManager Instance => _instance;

        public static UserInfo userInfoCache;
        public static AdInfo adInfoCache;

        public void PreInit()
        {
            var commonSetting = SdbManager.GetSdbOrNull<CommonSetting>();

            // When isAllDataRemove is set, stored data is ignored and the defaults are used; the
            // old entry remains until the next save overwrites it.
            userInfoCache = LoadOrDefault(SaveDataType.UserInfo, commonSetting.defualtUserInfo, commonSetting.isAllDataRemove);
            adInfoCache = LoadOrDefault(SaveDataType.AdInfo, commonSetting.defaultAdInfo, commonSetting.isAllDataRemove);
        }

        public void SaveUserCache()
        {
            Save(SaveDataType.UserInfo, userInfoCache);
        }

        public void SaveAdCache()
        {
            Save(SaveDataType.AdInfo, adInfoCache);
        }

        private static T LoadOrDefault<T>(SaveDataType type, T defaultData, bool isRemove)
        {
            // The key is the enum member's name, so SaveDataType.UserInfo is stored under
            // "UserInfo"; renaming a member loses access to its saved data.
            string json = PlayerPrefs.GetString(type.ToString(), string.Empty);
            if (!isRemove && !string.IsNullOrEmpty(json))
            {
                // Stored JSON wins over the defaults whenever it exists and removal is off.
                return JsonConvert.DeserializeObject<T>(json);
            }

            // 기본값은 에셋이므로 복사해서 씀
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(defaultData));
        }

        private static void Save<T>(SaveDataType type, T data)
        {
            PlayerPrefs.SetString(type.ToString(), JsonConvert.SerializeObject(data));
            // Writes PlayerPrefs to disk right away, so a crash after saving keeps the data.
            PlayerPrefs.Save();
        }
    }
}
