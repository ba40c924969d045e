using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : SceneTest
{
    [Fact]
    public void AutoImgAnimationPlaysLoopTimePlusOnePassesThenHides()
    {
        GameObject go = new GameObject("Anim", typeof(Image));
        AutoImgAnimation anim = go.AddComponent<AutoImgAnimation>();
        anim.sprite = new[] { Blank("a"), Blank("b"), Blank("c") };
        anim.EachDeltaTime = 0.1f;
        anim.loopTime = 1;
        anim.setVisableWhenEnd = true;

        List<string> shown = new List<string>();
        for (int i = 0; i < 6; i++)
        {
            Assert.True(go.activeSelf);
            Host.Frame(0.1f);
            shown.Add(go.GetComponent<Image>().sprite.name);
        }
        Assert.Equal(new[] { "a", "b", "c", "a", "b", "c" }, shown);
        Assert.False(go.activeSelf);
    }
}
