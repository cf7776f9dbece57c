// Stand-in for the OneSignal SDK 2.x: StartInit(appId)...EndInit() is recorded.
public static class OneSignal
{
    public static string AppId { get; private set; }
    public static bool IsInitialized { get; private set; }

    internal static void Reset()
    {
        AppId = null;
        IsInitialized = false;
    }

    public static UnityBuilder StartInit(string appId)
    {
        AppId = appId;
        return new UnityBuilder();
    }

    public class UnityBuilder
    {
        public void EndInit() => IsInitialized = true;
    }
}
