using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a clean engine and its own prefs file.
/// </summary>
public abstract class GameTest {
    protected GameTest() {
        EngineHost.Reset();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".txt");
        new LocalStorageMgr();
    }

    /// <summary>Drops every loaded model and reads the prefs file anew, as a new start would.</summary>
    protected static void Restart() {
        PlayerPrefs.Reload();
        new LocalStorageMgr();
    }
}
