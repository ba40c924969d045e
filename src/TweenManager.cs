/*
 * Exposes DOTween animations of a GameObject's transform or Image material to Lua through the
 * API.tweenMgr reference set in Start. Each call builds one tween on the spot and keeps no
 * reference to it, so nothing here can stop or query it afterwards. Every tween except LocalJump
 * calls SetUpdate(true), which makes it independent of Time.timeScale, so it keeps running when
 * the time scale is 0. Callbacks are LuaFunction objects invoked from onComplete after a null
 * check, and the argument they receive differs by method: obj, the tween, or nothing.
 */
using DG.Tweening;
using SLua;
using UnityEngine;
using UnityEngine.UI;

public class TweenManager : MonoBehaviour
{

    // Use this for initialization
	void Start ()
	{
        DontDestroyOnLoad(this);
        API.tweenMgr = this;
        
    }	
    /// <summary>
    /// Moves obj in world space to the absolute position vec over dt seconds with linear easing,
    /// then hands obj to fun.
    /// </summary>
    public void MoveTo(GameObject obj,Vector3 vec,float dt,LuaFunction fun)
    {
        //返回結束調用fun
        Tweener tween = obj.transform.DOMove(vec, dt, false).SetUpdate(true).SetEase(Ease.Linear);
        tween.onComplete = () =>
        {
            if (fun != null)
            {
                fun.call(obj);
            }
        };
        
    }

    public void MoveToWithLoop(GameObject obj, Vector3 vec, float dt,int type)
    {
        Tweener tween = obj.transform.DOMove(vec, dt, false).SetUpdate(true);
        // Type picks the loop mode: 0 restarts from the start, 1 goes back and forth, 2 adds the
        // same offset each cycle, and any other value plays once. A loop count of -1 never ends,
        // so the tween never completes.
        if (type == 0)
        {
            tween.SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        }
        else if (type == 1)
        {
            tween.SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        else if (type == 2)
        {
            tween.SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
        else
        {
            tween.SetEase(Ease.Linear);
        }
        tween.onComplete = () =>
        {
        };
        
    }
    public void MoveBy(GameObject obj, Vector3 vec, float dt,LuaFunction fun)
    {
        // The target is the current position plus vec, read at call time: from (1,0,0) with vec
        // (0,2,0) the object ends at (1,2,0).
        vec = obj.transform.position + vec;
        //返回結束調用fun
        Tweener tween = obj.transform.DOMove(vec, dt, false).SetUpdate(true).SetEase(Ease.Linear);
        tween.onComplete = () =>
        {
            if (fun != null)
            {
                fun.call(obj);
            }
        };

    }
    /// <summary>
    /// Same as MoveBy, except that type chooses the easing; 1 and every value outside 1–20 give
    /// Linear. Unlike MoveBy, fun is called with no arguments.
    /// </summary>
    public void MoveByWithMoveType(GameObject obj, Vector3 vec, float dt,int type, LuaFunction fun)
    {
        vec = obj.transform.position + vec;
        //返回結束調用fun
        Tweener tween = obj.transform.DOMove(vec, dt, false).SetUpdate(true);
        switch (type)
        {
            case 1:
                tween.SetEase(Ease.Linear);
                break;
            case 2:
                tween.SetEase(Ease.InSine);
                break;
            case 3:
                tween.SetEase(Ease.OutSine);
                break;
            case 4:
                tween.SetEase(Ease.InOutSine);
                break;
            case 5:
                tween.SetEase(Ease.InQuad);
                break;
            case 6:
                tween.SetEase(Ease.OutQuad);
                break;
            case 7:
                tween.SetEase(Ease.InOutQuad);
                break;
            case 8:
                tween.SetEase(Ease.InCubic);
                break;
            case 9:
                tween.SetEase(Ease.OutCubic);
                break;
            case 10:
                tween.SetEase(Ease.InOutCubic);
                break;
            case 11:
                tween.SetEase(Ease.InQuart);
                break;
            case 12:
                tween.SetEase(Ease.OutQuart);
                break;
            case 13:
                tween.SetEase(Ease.InOutQuart);
                break;
            case 14:
                tween.SetEase(Ease.InQuint);
                break;
            case 15:
                tween.SetEase(Ease.OutQuint);
                break;
            case 16:
                tween.SetEase(Ease.InOutQuint);
                break;
            case 17:
                tween.SetEase(Ease.InExpo);
                break;
            case 18:
                tween.SetEase(Ease.OutExpo);
                break;
            case 19:
                tween.SetEase(Ease.InOutExpo);
                break;
            case 20:
                tween.SetEase(Ease.InCirc);
                break;
            default:
                tween.SetEase(Ease.Linear);
                break;
        }
        tween.onComplete = () =>
        {
            if (fun != null)
            {
                fun.call();
            }
        };

    }
    /// <summary>
    /// Absolute-target counterpart of MoveByWithMoveType, with the same easing table and the same
    /// argument-less callback.
    /// </summary>
    public void MoveToWithMoveType(GameObject obj, Vector3 vec, float dt,int type, LuaFunction fun)
    {
        //返回結束調用fun
        Tweener tween = obj.transform.DOMove(vec, dt, false).SetUpdate(true);
        switch (type)
        {
            case 1:
                tween.SetEase(Ease.Linear);
                break;
            case 2:
                tween.SetEase(Ease.InSine);
                break;
            case 3:
                tween.SetEase(Ease.OutSine);
                break;
            case 4:
                tween.SetEase(Ease.InOutSine);
                break;
            case 5:
                tween.SetEase(Ease.InQuad);
                break;
            case 6:
                tween.SetEase(Ease.OutQuad);
                break;
            case 7:
                tween.SetEase(Ease.InOutQuad);
                break;
            case 8:
                tween.SetEase(Ease.InCubic);
                break;
            case 9:
                tween.SetEase(Ease.OutCubic);
                break;
            case 10:
                tween.SetEase(Ease.InOutCubic);
                break;
            case 11:
                tween.SetEase(Ease.InQuart);
                break;
            case 12:
                tween.SetEase(Ease.OutQuart);
                break;
            case 13:
                tween.SetEase(Ease.InOutQuart);
                break;
            case 14:
                tween.SetEase(Ease.InQuint);
                break;
            case 15:
                tween.SetEase(Ease.OutQuint);
                break;
            case 16:
                tween.SetEase(Ease.InOutQuint);
                break;
            case 17:
                tween.SetEase(Ease.InExpo);
                break;
            case 18:
                tween.SetEase(Ease.OutExpo);
                break;
            case 19:
                tween.SetEase(Ease.InOutExpo);
                break;
            case 20:
                tween.SetEase(Ease.InCirc);
                break;
            default:
                tween.SetEase(Ease.Linear);
                break;
        }
        tween.onComplete = () =>
        {
            if (fun != null)
            {
                fun.call();
            }
        };

    }

    public void MoveByWithLoop(GameObject obj, Vector3 vec, float dt, int type)
    {
        // The offset is resolved once from the start position; with type 2 each cycle moves a
        // further vec on from where the previous one ended.
        vec = obj.transform.position + vec;
        Tweener tween = obj.transform.DOMove(vec, dt, false).SetUpdate(true);
        if (type == 0)
        {
            tween.SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        }
        else if (type == 1)
        {
            tween.SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        else if (type == 2)
        {
            tween.SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
        else
        {
            tween.SetEase(Ease.Linear);
        }
        tween.onComplete = () =>
        {
           
        };

    }

    /// <summary>
    /// Loops by type like MoveToWithLoop. Fun receives the tween itself, and because types 0–2 loop
    /// forever, fun is called only when type is outside that range.
    /// </summary>
    public void ScaleWithLoop(GameObject obj,Vector3 vec,float dt,int type,LuaFunction fun)
    {
        Tweener tween = obj.transform.DOScale(vec, dt).SetUpdate(true);
        if (type == 0)
        {
            tween.SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        }
        else if (type == 1)
        {
            tween.SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        else if (type == 2)
        {
            tween.SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
        else
        {
            tween.SetEase(Ease.Linear);
        }
        tween.onComplete = () =>
        {
            if (fun != null)
            {
                fun.call(tween);
            }
        };
    }
    /// <summary>
    /// One-shot linear scale to vec; fun receives the tween, not obj.
    /// </summary>
    public void Scale(GameObject obj, Vector3 vec, float dt, LuaFunction fun)
    {
        Tweener tween = obj.transform.DOScale(vec, dt).SetUpdate(true).SetEase(Ease.Linear);

        tween.onComplete = () =>
        {
            if (fun != null)
            {
                fun.call(tween);
            }
        };
    }
    public void FadeWithCall(GameObject obj,float opacity,float dt,LuaFunction fun)
    {
        // Fades the Image's material rather than the Image color: a copy of it, so that the images
        // sharing the material (the default UI one, say) keep theirs.
        obj.GetComponent<Image>().material = Instantiate(obj.GetComponent<Image>().material);
        Tweener tween = obj.GetComponent<Image>().material.DOFade(opacity, dt).SetUpdate(true);
        tween.onComplete = () => {
            if (fun != null)
            {
                fun.call(obj);
            }
            // After fun runs, the tween is killed, obj is hidden, and the copied material is reset
            // to white, so the object is fully opaque when it is shown again.
            tween.Kill();
            obj.SetActive(false);
           obj.GetComponent<Image>().material.color = Color.white;
			};
	}
	public void LocalJump(GameObject obj,Vector3 endPos, float jumpPower, int numJumps, float duration, bool snapping, LuaFunction fun)
	{
		// The jump uses local coordinates and, unlike the other tweens, has no SetUpdate(true), so
		// it slows or stops with Time.timeScale.
		Sequence tween = obj.transform.DOLocalJump(endPos, jumpPower, numJumps, duration, snapping);
		tween.onComplete = () =>
		{
			if (fun != null)
			{
				fun.call(obj);
			}
			// The sequence is killed only after fun has been given obj.
			tween.Kill();
		};
	}
}
