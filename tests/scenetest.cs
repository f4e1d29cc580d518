using System;
using System.IO;
using System.Reflection;
using dorveno.wboglobal;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine, no event listeners, freshly loaded static data and a save
/// file of its own, never the player's.
/// </summary>
public abstract class scenetest : IDisposable
{
    protected scenetest()
    {
        Host.Reset();
        typeof(Singleton<EventManager>).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(StaticDb).GetField("m_data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "tanktest-" + Guid.NewGuid() + ".txt");
        Advertisement.testVideoReady = false;
        GData.selectedDungeonID = 0;
        GData.selectedDungeonDBID = 0;
        GData.selectedSeasonDBID = 1;
    }

    public void Dispose()
    {
        Host.Reset();
        File.Delete(PlayerPrefs.path);
    }
}
