using System;
using System.IO;
using System.Reflection;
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

    /// <summary>Registers a scene made by build and starts it, as the player loads a scene.</summary>
    protected static void Load(string scene, Action build)
    {
        Host.AddScene(scene, build);
        Host.Start(scene);
    }

    /// <summary>Sets an inspector field, private ones included, as a scene file does.</summary>
    protected static void Set(object target, string field, object value)
    {
        FieldInfo f = null;
        for (Type t = target.GetType(); f == null && t != null; t = t.BaseType) f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        f.SetValue(target, value);
    }

    protected static T Get<T>(object target, string field)
    {
        FieldInfo f = null;
        for (Type t = target.GetType(); f == null && t != null; t = t.BaseType) f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        return (T)f.GetValue(target);
    }

    /// <summary>Calls a message the engine itself sends (a renderer's or the event system's), private ones included.</summary>
    protected static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
    }

    /// <summary>Takes the exception of type T that the game's code is expected to throw during the test.</summary>
    protected static void Expect<T>() where T : Exception
    {
        Assert.Contains(Host.Exceptions, e => e is T);
        Host.Exceptions.RemoveAll(e => e is T);
    }

    /// <summary>A test fails when the game's code threw during it and the test did not expect it.</summary>
    public void Dispose()
    {
        if (Directory.Exists(prefsDir)) Directory.Delete(prefsDir, true);
        Assert.Empty(Host.Exceptions);
    }
}
