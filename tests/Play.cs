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

    public Play(Action<Play> beforeStart = null, string prefs = null)
    {
        RestoreStatics();
        PlayerPrefs.FilePath = prefs ?? prefsFile;
        UnityEngine.Random.InitState(1);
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
        for (int i = 0; i < 600 && Game.gameState != GameState.READY_FOR_SHOOT; i++) Engine.Frame();
        Assert.Equal(GameState.READY_FOR_SHOOT, Game.gameState);
        return this;
    }

    /// <summary>
    /// Plays as a careful player does for up to the given game time, or until done: presses to
    /// start, then keeps the finger down only while a ball fired now would pass every obstacle
    /// (each obstacle ring's turn over the ball's flight is judged from its last frame's turn).
    /// </summary>
    public void PlaySafely(float seconds, Func<bool> done = null)
    {
        var lastAngles = new Dictionary<Blocks, float>();
        int frames = (int)(seconds / Time.frameDelta);
        host.Press();
        for (int i = 0; i < frames && (done == null || !done()); i++)
        {
            Input.SetMouseButton(Game.gameState == GameState.INGAME && WayIsClear(lastAngles));
            Engine.Frame();
        }
        host.Release();
    }

    bool WayIsClear(Dictionary<Blocks, float> lastAngles)
    {
        BlockController bc = Game.getCurrentBlockController();
        if (bc == null || Game.isInBonusMode()) return true;
        float startZ = Player.instance.basePositionOfPlayer.z + Game.currentStage * Game.spaceBetweenStages + 0.25f;
        float flight = (bc.explosionPosition.position.z - startZ) / 15f;
        bool clear = true;
        foreach (Blocks ring in new[] { bc.outerCircle, bc.outerCircleType1 })
        {
            if (!ring.gameObject.activeInHierarchy) continue;
            float angle = ring.transform.GetChild(0).eulerAngles.z;
            float turn = lastAngles.TryGetValue(ring, out float last) ? Mathf.DeltaAngle(last, angle) / Time.frameDelta : 0f;
            lastAngles[ring] = angle;
            foreach (Transform part in ring.transform)
            {
                if (!part.gameObject.activeInHierarchy) continue;
                float atArrival = Mathf.DeltaAngle(0f, part.eulerAngles.z + turn * (flight + 2 * Time.frameDelta));
                if (Mathf.Abs(atArrival) < 16f) clear = false;
            }
        }
        return clear;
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
