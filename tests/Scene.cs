using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in holds one scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh scene and data folder for each test.</summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Host.Reset();
        Host.DataFolder = Path.Combine(Path.GetTempPath(), "client-tests", GetType().Name);
        if (Directory.Exists(Host.DataFolder)) Directory.Delete(Host.DataFolder, true);
        Directory.CreateDirectory(Host.DataFolder);
    }

    /// <summary>Runs frames in real time until the condition holds (sockets answer on their own threads).</summary>
    protected static void Until(Func<bool> condition, float seconds = 10)
    {
        for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < end; Thread.Sleep(5)) Host.Frame();
        Assert.True(condition());
    }

    protected static Sprite Blank(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        s.name = name;
        return s;
    }
}
