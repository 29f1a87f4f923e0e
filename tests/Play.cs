using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the game for one test: static state back to how a new process has it, its own
/// PlayerPrefs file, the scene built through the example, and helpers that act as a player does.
/// </summary>
public class Play : IDisposable
{
    static readonly List<KeyValuePair<FieldInfo, object>> initialStatics = SnapshotStatics();
    public readonly Host host;
    public readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    public Play(Action<Play> beforeStart = null, bool keepPrefs = false, string prefs = null)
    {
        RestoreStatics();
        PlayerPrefs.FilePath = prefs ?? prefsFile;
        Debug.Writer = TextWriter.Null;
        beforeStart?.Invoke(this);
        host = new Host();
    }

    public GameManager Game { get { return GameManager.instance; } }

    public void Do(string commands)
    {
        foreach (string line in commands.Split('\n')) host.Execute(line);
    }

    public string State() { return host.State(); }

    /// <summary>Waits through loading until the first ring waits for a tap.</summary>
    public Play Launch()
    {
        Do("wait 6");
        Assert.Equal(GameState.READY_FOR_SHOOT, Game.gameState);
        return this;
    }

    static List<KeyValuePair<FieldInfo, object>> SnapshotStatics()
    {
        var list = new List<KeyValuePair<FieldInfo, object>>();
        foreach (var assembly in new[] { typeof(GameManager).Assembly, typeof(Engine).Assembly })
            foreach (Type t in assembly.GetTypes())
            {
                if (t.ContainsGenericParameters) continue;
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral) continue;
                    object v = f.GetValue(null);
                    list.Add(new KeyValuePair<FieldInfo, object>(f, IsCollection(v) ? new ArrayList(((IEnumerable)v).Cast<object>().ToList()) : v));
                }
            }
        return list;
    }

    static bool IsCollection(object v) { return v is IEnumerable && !(v is Array) && !(v is string) && v.GetType().GetMethod("Clear") != null; }

    /// <summary>Statics back to their first values; collections emptied and refilled in place.</summary>
    static void RestoreStatics()
    {
        foreach (var kv in initialStatics)
        {
            object current = kv.Key.GetValue(null);
            if (kv.Value is ArrayList saved && IsCollection(current))
            {
                current.GetType().GetMethod("Clear").Invoke(current, null);
                if (current is IDictionary) continue;
                MethodInfo add = current.GetType().GetMethod("Add");
                foreach (var item in saved) add.Invoke(current, new[] { item });
            }
            else if (!kv.Key.IsInitOnly) kv.Key.SetValue(null, kv.Value);
        }
    }

    public void Dispose()
    {
        Assert.Empty(Engine.Errors);
        if (File.Exists(prefsFile)) File.Delete(prefsFile);
    }
}
