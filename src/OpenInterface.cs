/*
 * Instantiates UI panel prefabs on request and plays the click sound first when one is set.
 * OpenPrefab discards the new object, while the Return variants hand it back so the caller can
 * initialise it, and they give null when the chosen prefab is unset.
 */
using DG.Tweening;
using static HWChatTool;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 打开预制体面板
/// </summary>
public class OpenInterface : MonoBehaviour
{
    public AudioClip EffectClick;
    public GameObject Prefab;
    public GameObject[] indexPrefab;
    public void OpenPrefab()
    {
        if (EffectClick != null)
            SoundMgr.PlayEffect(EffectClick);
        if (Prefab != null)
        {
            GameObject.Instantiate(Prefab);
        }

    }
    /// <summary>
    /// 打开一个预制体，并返回,使用于对打开的预制体进行数据初始化
    /// </summary>
    /// <returns></returns>
    public GameObject OpenPrefabAndReturn()
    {
        if (EffectClick != null)
            SoundMgr.PlayEffect(EffectClick);
        if (Prefab != null)
        {
            return GameObject.Instantiate(Prefab);
        }
        return null;
    }

    public GameObject OpenPrefabWithIndexAndReturn(int index)
    {
        if (EffectClick != null)
            SoundMgr.PlayEffect(EffectClick);
        // An index outside indexPrefab's bounds throws IndexOutOfRangeException, while an empty
        // slot returns null.
        if (indexPrefab[index] != null)
        {
            return GameObject.Instantiate(indexPrefab[index]);
        }
        return null;
    }


}
