using System;
using System.IO;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh stand-in host: no objects, scenes or resources, empty PlayerPrefs.</summary>
public abstract class HostTest : IDisposable
{
    readonly string prefsDir = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));

    protected HostTest()
    {
        Host.Echo = false;
        Host.Reset(Path.Combine(prefsDir, "prefs"));
    }

    public void Dispose()
    {
        if (Directory.Exists(prefsDir)) Directory.Delete(prefsDir, true);
    }
}
