// Stand-in for Unity's Application, Debug and attributes. The host stands in for the phone: the platform reports Android.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41 }

    public static class Application
    {
        /// <summary>URLs the game asked to open, in order (the host prints them).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Settable here, while Unity's systemLanguage and internetReachability are read-only.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed values here; Unity returns what the player settings hold.
        /// </summary>
        public static string version => "1.0.0";
        public static string productName => "The Piece";

        /// <summary>Setting PIECEPUZZLE_DATA names the folder; by default a folder in the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PIECEPUZZLE_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".thepiece");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                var path = Path.Combine(persistentDataPath, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only records the URL; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => OpenedUrls.Add(url);
        /// <summary>
        /// Unity closes the player; here Quit sends OnApplicationQuit to awake behaviours and sets
        /// EngineHost.QuitRequested, and nothing else stops.
        /// </summary>
        public static void Quit() => EngineHost.Quit();

        internal static void Reset() => OpenedUrls.Clear();
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        /// <summary>Exceptions caught by the player loop; always kept (and written to stderr) so that a broken job is seen.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static ILogger unityLogger { get; } = new Logger();

        /// <summary>Setting PIECEPUZZLE_LOG=1 writes the game's log lines to stderr (even after the game turns its logger off).</summary>
        static bool Echo => Environment.GetEnvironmentVariable("PIECEPUZZLE_LOG") == "1";

        /// <summary>
        /// Unity writes these to its log whenever unityLogger.logEnabled is on; these calls never
        /// check logEnabled.
        /// </summary>
        public static void Log(object message) { if (Echo) Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { if (Echo) Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { if (Echo) Console.Error.WriteLine("Error: " + message); }

        public static void LogException(Exception exception)
        {
            Exceptions.Add(exception);
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
