// Stand-in plumbing shared by the plug-in stand-ins: answers delivered on a later frame (as the SDKs' callbacks are), and one reset for the host and tests.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Object = UnityEngine.Object;
using VoxelBusters.NativePlugins;

public static class PluginStandIns
{
    private static readonly List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();
    private static Runner _runner;

    // Forgets what every stand-in recorded and every handler the game subscribed (a new game in the same process)
    public static void Reset()
    {
        _pending.Clear();
        IronSource.Reset();
        IronSourceEvents.Reset();
        NPBinding.Reset();
        FakeStore.Reset();
        Facebook.Unity.FB.Reset();
        OneSignal.Reset();
        NativeShare.Reset();
        PaperPlaneTools.Alert.Reset();
    }

    // Runs the answer on the next frame of the player loop
    internal static void NextFrame(Action answer)
    {
        // a new engine world (scene objects gone or EngineHost reset) drops the answers meant for the old one
        if (_runner == null || Object.FindObjectOfType<Runner>() != _runner)
        {
            _pending.Clear();
            var go = new GameObject("PluginStandIns");
            Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<Runner>();
        }
        _pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
    }

    private class Runner : MonoBehaviour
    {
        private void Update()
        {
            var due = _pending.FindAll(p => p.Key < Time.frameCount);
            _pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var p in due) p.Value();
        }
    }
}
