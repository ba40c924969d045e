/*
 * Tests the shooting pieces of a scene: a Battery turns pointer presses into Lua callbacks and the
 * static ShootVegetableClientMgr.IsShooting flag, a Bullet is launched, turns to face its motion
 * and reports hits, MonsterHit flashes an Image, and ImgAnimationWithEffect steps through sprites,
 * clips and colours. Host drives frames, pointer events and physics messages by hand, so each
 * assertion follows a known amount of simulated time. Bullet hits reach the test through the
 * shared hits list, which a bullet's collision callback fills.
 */
using System.Collections.Generic;
using SLua;
using TeltaBex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShootingTests : SceneTest
{
    /// <summary>
    /// Each entry is the argument array one bullet hit callback received; xUnit builds a new
    /// instance per test, so every test starts with it empty.
    /// </summary>
    readonly List<object[]> hits = new List<object[]>();

    Bullet NewBullet()
    {
        Bullet bullet = new GameObject("Bullet", typeof(Rigidbody2D), typeof(CircleCollider2D)).AddComponent<Bullet>();
        // The type comes back as the third hit argument, as in { bullet, monster, 1 }.
        bullet.type = 1;
        bullet.CollisionEnterCallFunc = new LuaFunction(a => hits.Add(a));
        return bullet;
    }

    /// <summary>
    /// The name matters: lock matching tells "Seed7" from "Seed3" and walls apart, and the Image
    /// lets MonsterHit tint the target.
    /// </summary>
    static Collider2D Target(string name)
    {
        return new GameObject(name, typeof(Image), typeof(BoxCollider2D)).GetComponent<Collider2D>();
    }

    [Fact]
    public void BatteryFiresABulletThatHitsAMonsterWhichFlashes()
    {
        Battery battery = new GameObject("Battery").AddComponent<Battery>();
        GameObject muzzle = new GameObject("Muzzle");
        muzzle.transform.position = new Vector3(640, 0, 0);
        Bullet bullet = NewBullet();
        Collider2D monster = Target("Seed7");
        Image img = monster.GetComponent<Image>();
        MonsterHit hit = monster.gameObject.AddComponent<MonsterHit>();
        // This replaces the callback from NewBullet so a hit also flashes the monster, while hits
        // is still filled.
        bullet.CollisionEnterCallFunc = new LuaFunction(a => { hits.Add(a); hit.Hit(); });
        List<object> aims = new List<object>();
        battery.ClickCallFunc = new LuaFunction(a => aims.Add(a[0]));
        battery.DownCallFunc = new LuaFunction(a => bullet.BulletSet(muzzle));
        battery.UpCallFunc = new LuaFunction(a => aims.Add("up"));

        Input.mousePosition = new Vector3(700, 300, 0);
        Input.mouseButtons[0] = true;
        Host.PointerDown(battery.gameObject);
        Host.Frame(0.1f);
        // From the muzzle at (640, 0) the bullet is about (640, 100) after 0.1 s, so it moved
        // about 1000 units per second straight up even though the mouse is at x = 700.
        CardsTests.Near(new Vector3(640, 100, 0), bullet.transform.position);
        Host.SendPhysics(bullet.gameObject, "OnCollisionEnter2D", new Collision2D(monster));
        Assert.Equal(new object[] { bullet.gameObject, monster.gameObject, 1 }, Assert.Single(hits));
        Assert.True(Color.red == img.color);
        // Half a second after the hit the bullet has stopped and the flash has faded back to
        // white.
        Host.Frame(0.5f);
        Assert.Equal(Vector2.zero, bullet.GetComponent<Rigidbody2D>().velocity);
        Assert.True(Color.white == img.color);
        Input.mouseButtons[0] = false;
        Host.PointerUp(battery.gameObject);
        Host.Frame(0.1f);
        // The click callback got the mouse position twice before the up callback ran.
        Assert.Equal(new object[] { Input.mousePosition, Input.mousePosition, "up" }, aims);
    }

    [Fact]
    public void BatteryDownAndUpSetTheShootingStateOnlyWithTheirCallbacks()
    {
        Battery battery = new GameObject("Battery").AddComponent<Battery>();
        List<string> calls = new List<string>();
        battery.UpCallFunc = new LuaFunction(a => calls.Add("up " + ShootVegetableClientMgr.IsShooting));
        // With no DownCallFunc the press leaves IsShooting false, and the up before it still logs
        // "up False".
        Host.PointerUp(battery.gameObject);
        Host.PointerDown(battery.gameObject);
        Assert.False(ShootVegetableClientMgr.IsShooting);
        battery.DownCallFunc = new LuaFunction(a => calls.Add("down " + ShootVegetableClientMgr.IsShooting));
        Host.PointerDown(battery.gameObject);
        Host.PointerUp(battery.gameObject);
        // The down callback already sees the flag set, and the later up clears it again.
        Assert.Equal(new[] { "up False", "down True", "up False" }, calls);
    }

    [Fact]
    public void BulletFacesItsMotion()
    {
        Bullet bullet = NewBullet();
        bullet.transform.rotation = Quaternion.Euler(0, 0, -45);
        Rigidbody2D rb = bullet.GetComponent<Rigidbody2D>();
        new GameObject("Battery").AddComponent<Battery>().shoot(bullet.gameObject, rb);
        // The rotation is reset after launch, so any angle seen after the frame was worked out
        // from the velocity.
        bullet.transform.rotation = Quaternion.identity;
        Host.Frame(0.1f);
        Assert.Equal(315f, bullet.transform.eulerAngles.z, 1);
        // Mirroring the x velocity mirrors the heading, so 315 degrees becomes 45.
        rb.velocity = new Vector2(-rb.velocity.x, rb.velocity.y);
        Host.Frame(0.1f);
        Assert.Equal(45f, bullet.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void LockedBulletCallsBackOnItsTargetWallsNeverCollisionsOnce()
    {
        Collider2D wall = Target("Wall_Left"), seed = Target("Seed7");
        Bullet bullet = NewBullet();
        GameObject go = bullet.gameObject;
        CircleCollider2D circle = go.GetComponent<CircleCollider2D>();
        Host.Frame();
        bullet.SetLock("Seed7");
        // Locking makes the collider a trigger, so the bullet passes through the seeds it is not
        // aimed at.
        Assert.True(circle.isTrigger);
        Host.SendPhysics(go, "OnTriggerEnter2D", Target("Seed3"));
        Host.SendPhysics(go, "OnTriggerEnter2D", wall);
        // Touching a wall turns the trigger off, yet the wall collision that follows reports
        // nothing.
        Assert.False(circle.isTrigger);
        Host.SendPhysics(go, "OnCollisionEnter2D", new Collision2D(wall));
        Assert.Empty(hits);
        Host.SendPhysics(go, "OnTriggerEnter2D", seed);
        Assert.Same(seed.gameObject, Assert.Single(hits)[1]);
        Host.SendPhysics(go, "OnCollisionEnter2D", new Collision2D(seed));
        Host.SendPhysics(go, "OnCollisionEnter2D", new Collision2D(seed));
        // The trigger hit and only one of the two seed collisions were reported, so repeated
        // collisions call back once.
        Assert.Equal(2, hits.Count);
    }

    [Fact]
    public void MonsterHitFlashesRedBackToWhiteRestartingOnEachHit()
    {
        Image img = new GameObject("Monster", typeof(Image)).GetComponent<Image>();
        MonsterHit monster = img.gameObject.AddComponent<MonsterHit>();
        Host.Frame();
        monster.Hit();
        Host.Frame(0.25f);
        // A quarter second after a hit the green channel has come back from 0 to 0.75.
        Assert.Equal(0.75f, img.color.g, 3);
        // A second hit restarts the flash at full red rather than going on from the faded colour.
        monster.Hit();
        Assert.True(Color.red == img.color);
        Host.Frame(0.25f);
        Assert.Equal(0.75f, img.color.g, 3);
        Host.Frame(0.25f);
        Assert.True(Color.white == img.color);
        monster.Hit();
        // Die puts the image straight back to white, even in the middle of a flash.
        monster.Die();
        Assert.True(Color.white == img.color);
    }

    [Fact]
    public void ImgAnimationWithEffectPlaysClipsAndColoursAndCallsBackOnce()
    {
        GameObject sound = new GameObject("SoundManager", typeof(AudioSource));
        sound.AddComponent<SoundManager>().ettectSource = sound.GetComponents<AudioSource>();
        AudioClip boom = new AudioClip { name = "boom" }, bang = new AudioClip { name = "bang" };
        int ends = 0;
        LuaFunction end = new LuaFunction(a => { ends++; });
        ImgAnimationWithEffect Anim()
        {
            ImgAnimationWithEffect x = new GameObject("Anim", typeof(Image)).AddComponent<ImgAnimationWithEffect>();
            x.sprite = new[] { Blank("a"), Blank("b"), Blank("c") };
            x.clip = new[] { boom, null, bang };
            x.color = new[] { Color.red, Color.green, Color.blue };
            x.EachDeltaTime = 0.1f;
            return x;
        }
        ImgAnimationWithEffect anim = Anim();
        Image img = anim.GetComponent<Image>(), tint = new GameObject("Attacker", typeof(Image)).GetComponent<Image>();
        tint.gameObject.AddComponent<ObjColorManager>().images = new[] { tint };
        anim.Play(end, tint.gameObject);
        List<string> seen = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            Host.Frame(0.1f);
            // The clip stays "boom" on the second step because that step's clip is null.
            seen.Add(img.sprite.name + sound.GetComponent<AudioSource>().clip.name + tint.color);
        }
        Assert.Equal(new[] { "aboom" + Color.red, "bboom" + Color.green, "cbang" + Color.blue }, seen);
        Assert.Equal(1, ends);
        // Unity's overloaded equality makes a destroyed component compare equal to null, so this
        // checks that the animation removed itself after calling back once.
        Assert.True(anim == null);

        anim = Anim();
        anim.Play(end, null);
        Host.Frame(0.1f);
        // Deactivating it mid-play still ends in exactly one more callback and in its destruction.
        anim.gameObject.SetActive(false);
        Host.Run(0.5f, 0.1f);
        Assert.Equal(2, ends);
        Assert.True(anim == null);
    }
}
