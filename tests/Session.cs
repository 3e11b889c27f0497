using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One run of the game through the host, with saves in its own folder; a second run may share it.</summary>
public sealed class Session : IDisposable {
    public readonly string DataPath;
    readonly StringWriter output = new StringWriter();
    readonly GameHost host;

    public Session(string dataPath = null) {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        PlayerPrefs.Reload();
        // A new run of the app: the store's and the ad plugin's statics start unset.
        foreach (var f in typeof(InAppPurchaser).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) f.SetValue(null, null);
        typeof(GoogleMobileAds.Api.RewardBasedVideoAd).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        host = new GameHost(output);
        host.Start();
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands) {
        output.GetStringBuilder().Clear();
        foreach (var c in commands) host.Run(c);
        return output.ToString();
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public void Dispose() => host.Stop();
}
