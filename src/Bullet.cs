/*
 * Moves a fired projectile. BulletSet places it at a muzzle and pushes it along the muzzle's up
 * axis, and Update turns it to face its direction of travel. Contact with anything other than the
 * four walls, which Start finds by name, stops it and reports to Lua. SetLock turns the collider
 * into a trigger so the bullet passes through objects. It stays a trigger until it meets a wall,
 * which restores solid collisions, or the object named lockID, which stops it.
 */
using SLua;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float thrust = 50000;//火箭推力
    public LuaFunction CollisionEnterCallFunc;
    public GameObject wallTop;
    public GameObject wallBottom;
    public GameObject wallLeft;
    public GameObject wallRight;
    public int type;  //0竖向 1横向
    public bool isme;
    public string lockID;
    private Vector3 lastPos;
    public void BulletSet(GameObject BatteryMuzzle) {
        transform.position= BatteryMuzzle.transform.position;
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        transform.rotation = BatteryMuzzle.transform.rotation;
        Rigidbody2D rb = GetComponent<Rigidbody2D>();//获取Rigidbody2D
        rb.AddForce(transform.up * thrust); //添加力到Rigidbody2D
        // Setting lastPos here makes the first Update measure movement from the muzzle position.
        lastPos = transform.position;
    }


    void Start()
    {
        wallTop = GameObject.Find("Wall_Top");
        wallBottom = GameObject.Find("Wall_Bottom");
        wallLeft = GameObject.Find("Wall_Left");
        wallRight = GameObject.Find("Wall_Right");

    }

    void Update()
    {
        //头部朝向一致
        Vector3 nowPos = transform.position;
        if (nowPos.x > lastPos.x)
        {
            // Vector3.Angle is unsigned (0 to 180), so horizontal movement picks the sign. Moving
            // right gives a negative z rotation, which tilts the bullet clockwise from up.
            transform.localRotation = Quaternion.Euler(0, 0, -Vector3.Angle(Vector3.up, nowPos - lastPos));
        }
        else
        {
            transform.localRotation = Quaternion.Euler(0, 0, Vector3.Angle(Vector3.up, nowPos - lastPos));
        }
        lastPos = nowPos;
    }

    /// <summary>
    /// 锁定ID
    /// </summary>
    public  void SetLock(string seedID)
    {
        lockID = seedID;
        GetComponent<CircleCollider2D>().isTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D colliderInfo)
    {
        if (colliderInfo.transform.gameObject == wallTop || colliderInfo.transform.gameObject == wallBottom ||
            colliderInfo.transform.gameObject == wallLeft || colliderInfo.transform.gameObject == wallRight)
        {
            // When a locked bullet touches a wall, it becomes solid again, and later contacts go
            // through OnCollisionEnter2D.
            GetComponent<CircleCollider2D>().isTrigger = false;
            return;
        }
        
        // In trigger mode, only the object whose name equals lockID stops the bullet; other
        // non-wall objects are passed through.
        if (colliderInfo.transform.gameObject.name == lockID)
        {
            Rigidbody2D rb = GetComponent<Rigidbody2D>();
            rb.Sleep();
            if (CollisionEnterCallFunc != null)
                CollisionEnterCallFunc.call(gameObject, colliderInfo.transform.gameObject, type);
        }
    }

    


    void OnCollisionEnter2D(Collision2D colliderInfo)
    {
        if (GetComponent<Collider2D>().enabled == false)
            return;
        if(colliderInfo.collider.gameObject== wallTop|| colliderInfo.collider.gameObject == wallBottom||
            colliderInfo.collider.gameObject == wallLeft|| colliderInfo.collider.gameObject == wallRight)
        {
            return;
        }
        // Disabling the collider before the callback makes the check above reject further
        // contacts, so each bullet reports at most one non-wall hit until the collider is
        // re-enabled.
        GetComponent<Collider2D>().enabled = false;
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        rb.Sleep();

        if (CollisionEnterCallFunc != null)
            CollisionEnterCallFunc.call(gameObject,colliderInfo.collider.gameObject,type);
    }

}
