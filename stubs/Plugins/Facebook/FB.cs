// Stand-in for the Facebook SDK's Facebook.Unity.FB: Init is recorded.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        internal static void Reset()
        {
            IsInitialized = false;
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Empty in this stub; the Facebook SDK logs an app activation event here.
        /// </summary>
        public static void ActivateApp() { }
    }
}
