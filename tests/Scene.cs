using System.IO;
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

    protected static Sprite Blank(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        s.name = name;
        return s;
    }
}
