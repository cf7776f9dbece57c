// Stand-in for VoxelBusters' NPSettings: leaderboard ids and store identifier read from Resources/VoxelBusters/NPSettings.json.
using Newtonsoft.Json;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public static class NPSettings
    {
        private static SettingsFile _file;

        public static GameServicesSettings GameServicesSettings => Load().GameServicesSettings;
        public static ApplicationSettings Application => Load().Application;

        private static SettingsFile Load()
        {
            // Values come from JSON, not an Inspector-edited asset as in the plug-in; parsed once
            // on first use.
            return _file ??= JsonConvert.DeserializeObject<SettingsFile>(Resources.Load<TextAsset>("VoxelBusters/NPSettings").text);
        }

        private class SettingsFile
        {
            public GameServicesSettings GameServicesSettings;
            public ApplicationSettings Application;
        }
    }

    public class GameServicesSettings
    {
        public IDContainer[] LeaderboardMetadataCollection;
    }

    public class IDContainer
    {
        public string GlobalID;
    }

    public class ApplicationSettings
    {
        public string StoreIdentifier;
    }
}
