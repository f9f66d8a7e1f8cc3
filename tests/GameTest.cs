// Base of every test: the game keeps its state in statics (GlobalVariables, PlayerInventory,
// Player_statistics, singletons, the stand-ins' records). Before each test they go back to their
// values at launch, and the world starts empty with its own saved-data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each static, non-constant field of the game's assembly, paired with a copy of its value
    /// taken when this class is first used; copying keeps later changes to a collection from
    /// reaching the snapshot.
    /// </summary>
    static readonly List<(FieldInfo field, object value)> launch_state = new List<(FieldInfo, object)>();
    /// <summary>
    /// A fresh GUID per test instance keeps the saved-data folder of each test apart from every
    /// other; Dispose deletes it with its contents.
    /// </summary>
    protected readonly string data_path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    static GameTest()
    {
        // Reading a static field of an open generic type throws, so generic type definitions are
        // left out.
        foreach (Type t in typeof(PlayerInventory).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral)
                    launch_state.Add((f, Copy(f.GetValue(null))));
    }

    /// <summary>
    /// Dictionaries become a Hashtable and other non-string sequences a List&lt;object&gt; of their
    /// items. Other class instances get a shallow MemberwiseClone, found by reflection because it
    /// is protected. Strings, delegates, Unity objects, value types and null come back as they are.
    /// </summary>
    static object Copy(object v)
    {
        if (v is IDictionary d)
            return new Hashtable(d);
        if (v is IEnumerable e && !(v is string))
            return e.Cast<object>().ToList();
        if (v != null && v.GetType().IsClass && !(v is string) && !(v is Delegate) && !(v is UnityEngine.Object))
            return v.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
        return v;
    }

    protected GameTest()
    {
        // Collections are cleared and refilled in place rather than replaced, so any reference
        // already held to the same list or dictionary sees the launch contents again.
        foreach (var (f, saved) in launch_state)
        {
            object now = f.GetValue(null);
            if (now is IDictionary d)
            {
                d.Clear();
                foreach (DictionaryEntry e in (Hashtable)saved)
                    d[e.Key] = e.Value;
            }
            else if (now is IEnumerable && !(now is string) && now.GetType().GetMethod("Clear") != null)
            {
                // Clear and Add are looked up by name on the live collection's type, so any
                // collection with those methods is refilled item by item from the saved
                // List<object>.
                now.GetType().GetMethod("Clear").Invoke(now, null);
                MethodInfo add = now.GetType().GetMethod("Add");
                foreach (object item in (List<object>)saved)
                    add.Invoke(now, new[] { item });
            }
            else if (!f.IsInitOnly)
                f.SetValue(null, Copy(saved));
        }
        // The host is reset only after every static is back at its launch value, pointing it at
        // this test's empty folder.
        Host.Reset(data_path);
    }

    public void Dispose()
    {
        // Any error the host logged during the test fails it here.
        Assert.Empty(Host.errors);
        Directory.Delete(data_path, true);
    }
}
