// Stand-in for the OneSignal SDK 2.x: StartInit(appId)...EndInit() is recorded.
public static class OneSignal
{
    public static bool IsInitialized { get; private set; }

    internal static void Reset()
    {
        IsInitialized = false;
    }

    public static UnityBuilder StartInit(string appId)
    {
        return new UnityBuilder();
    }

    public class UnityBuilder
    {
        public void EndInit() => IsInitialized = true;
    }
}
