/*
 * Forwards pointer input to Lua. Each frame the left button is held, ClickCallFunc receives the
 * mouse position. Pointer down and up on this object set the shooting flag in
 * ShootVegetableClientMgr and call DownCallFunc or UpCallFunc.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TeltaBex;
using SLua;

public class Battery : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    long lastTime = 0;
	public long IntervalTime = 3000000;
    public float thrust = 50000;//火箭推力
    public LuaFunction ClickCallFunc;
    public LuaFunction DownCallFunc;
    public LuaFunction UpCallFunc;

    public void shoot(GameObject go, Rigidbody2D rb)
    {
        // Applies a single force along the object's local up axis, scaled by thrust.
        rb.AddForce(go.transform.up * thrust);
    }

    void Update()
    {
       if(Input.GetMouseButton(0))
        {
            Vector3 FingerPos = Input.mousePosition;
            if (ClickCallFunc != null)
                ClickCallFunc.call(FingerPos);
        }
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        // The shooting flag changes only when the callback is assigned, so without one the press
        // has no effect.
        if (DownCallFunc != null)
        {
            ShootVegetableClientMgr.SetShooting(true);
            DownCallFunc.call();
        }       
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (UpCallFunc != null)
        {
            ShootVegetableClientMgr.SetShooting(false);
            UpCallFunc.call();
        }
    }
}
