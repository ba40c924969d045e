/*
 * Animates one racing horse. Update steps a numbered frame sequence for the body and for the speed
 * effect, at an interval that eases toward a target, while DOTween moves the transform along x to
 * positions Lua supplies. HorseInit must run first to set paths, frame counts and the end
 * callback. HorseRun starts the stepping, and HorseWait keeps stepping frames until the wait frame
 * shows. Speed levels set the target interval and audio pitch, which Update eases toward. Passing
 * the screen edge stops the sound and calls the end callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using SLua;
using DG;
using DG.Tweening;

public class HorseRacingHorseBehaviour : MonoBehaviour {
  public GameObject speedImg;

  private bool isDebugMode = false;

  //资源文件
  private AssetBundle horseRunAb;
  /// <summary>
  /// Prefix of the body frame names; each frame loads as this prefix, its index and ".png".
  /// </summary>
  private string horseRunPath;
  private string horseSpeedPath;
  /// <summary>
  /// Frame shown when idle; HorseWait stops stepping only once HorseIndex comes back to it.
  /// </summary>
  private int horseWaitIndex;
  private int horseRunCount;
  private int horseSpeedCount;

  //马跑动间隔
  public int HorseIndex = 1;
  public int HorseSpeedIndex = 1;
  /// <summary>
  /// Current seconds per frame; Update eases it toward NeedToDeltaTime.
  /// </summary>
  public float NeedDeltaTime = 0.05f;
  public float NeedToDeltaTime = 0.05f;
  private float baseDeltaTime = 0.05f;
  /// <summary>
  /// Each speed level shortens the target interval by 0.008 seconds, applied in ChangeSpeed.
  /// </summary>
  private float eachAddSpeed = -0.008f;
  /// <summary>
  /// x speed for the coast after a final move; five seconds of it set lastPos.
  /// </summary>
  private float runForceSpeed = 200f;
  private float deltaTime = 0f;
  private bool isWaiting = true;
  private bool prepareWait = false;
  public bool isRunning = false;
  private int addSpeed;
  private bool needRunForce = false;

  //位移参考点
  Vector3 movePos = new Vector3(0, 0, 0);
  Vector3 lastPos = new Vector3(0, 0, 0);

  /// <summary>
  /// Seconds left in the current move, counted down in Update and floored at zero; ScreenStop reads
  /// it.
  /// </summary>
  float moveTime;
  Tweener tweener = null;
  /// <summary>
  /// Guards the end callback so it fires once.
  /// </summary>
  bool isEnd = false;
  public LuaFunction EndCallFunc = null;

  public AudioSource audioSource;
  float needToPitch = 1f;

  public Text nickNameText = null;

  void Update() {
    // Moves 2% of the gap each frame, e.g. from 0.05 toward 0.038 the first step gives 0.04976.
    NeedDeltaTime = (float)(NeedDeltaTime + (NeedToDeltaTime - NeedDeltaTime) * 0.02);
    if (audioSource.isPlaying) {
      audioSource.volume = API.soundMgr.EffectVolume / 100f;
    }
    audioSource.pitch = (float)(audioSource.pitch + (needToPitch - audioSource.pitch) * 0.02);
    moveTime -= Time.deltaTime;
    if (moveTime <= 0) {
      moveTime = 0;
    }

    if (isRunning == true) {
      // Adds frame time and advances one frame each time the total reaches NeedDeltaTime, then
      // resets it to zero, so leftover time is dropped.
      deltaTime += Time.deltaTime;
      if (deltaTime < NeedDeltaTime) {
        return;
      }
      deltaTime = 0.0f;
      isWaiting = false;
      prepareWait = false;
      HorseRunNext();
    } else {
      // Once the horse has stopped, HorseWait runs every frame until it reaches the wait frame and
      // sets isWaiting.
      if (isWaiting == false) {
        HorseWait();
      }
    }

    // EndCallFunc is called without a null check, so HorseInit must have set it.
    if (this.transform.position.x >= API.GetScreenX()) {
      if (audioSource.isPlaying) {
        audioSource.Stop();
      }
      if (isEnd == false) {
        isEnd = true;
        EndCallFunc.call();
      }
    }
  }

  public void HorseRun() {
    isRunning = true;
    if (!audioSource.isPlaying) {
      audioSource.Play();
    }
  }

  /// <summary>
  /// Sets the current interval directly; Update then eases it back toward NeedToDeltaTime.
  /// </summary>
  public void SpeedChange(float time) {
    NeedDeltaTime = time;
  }

  /// <summary>
  /// Bundle mode: body frames come from ab. Both overloads reset HorseIndex to the wait frame and
  /// show it.
  /// </summary>
  public void HorseInit(AssetBundle ab, string path, int runCount, int waitIndex, string nickName, string speedPath, int speedCount, LuaFunction endCallFunc) {
    horseSpeedPath = speedPath;
    horseSpeedCount = speedCount;
    nickNameText.text = nickName;
    EndCallFunc = endCallFunc;
    isDebugMode = false;
    horseRunAb = ab;
    horseRunPath = path;
    horseRunCount = runCount;
    horseWaitIndex = waitIndex;
    HorseIndex = horseWaitIndex;
    HorseWait();
  }

  /// <summary>
  /// Debug mode: frames load by path through API.LoadSprite, and horseRunAb is left as it was.
  /// </summary>
  public void HorseInit(string path, int runCount, int waitIndex, string nickName, string speedPath, int speedCount, LuaFunction endCallFunc) {
    horseSpeedPath = speedPath;
    horseSpeedCount = speedCount;
    nickNameText.text = nickName;
    EndCallFunc = endCallFunc;
    isDebugMode = true;
    horseRunPath = path;
    horseRunCount = runCount;
    horseWaitIndex = waitIndex;
    HorseIndex = horseWaitIndex;
    HorseWait();
  }

  public void HorseRunNext() {
    // Wraps within 1 to horseRunCount, e.g. with 8 frames index 8 goes to 1. Speed frames wrap the
    // same way, on their own count.
    if (HorseIndex + 1 <= horseRunCount) {
      HorseIndex++;
    } else {
      HorseIndex = 1;
    }

    if (HorseSpeedIndex + 1 <= horseSpeedCount) {
      HorseSpeedIndex++;
    } else {
      HorseSpeedIndex = 1;
    }

    LoadImg(horseRunPath, HorseIndex);
    speedLoadImg(horseSpeedPath, HorseSpeedIndex);
  }

  public void ChangeSpeed() {
    // Clamped to 0.038 to 0.07, e.g. adds 2 gives 0.05 - 0.016 = 0.034, raised to 0.038, and adds
    // -3 gives 0.074, lowered to 0.07.
    NeedToDeltaTime = baseDeltaTime + eachAddSpeed * addSpeed;
    NeedToDeltaTime = Mathf.Min(NeedToDeltaTime, 0.07f);
    NeedToDeltaTime = Mathf.Max(NeedToDeltaTime, 0.038f);
    // Pitch is the inverse interval ratio, so a faster horse sounds faster, clamped to 0.5 to
    // 1.5; e.g. 0.05 / 0.038 gives about 1.32.
    needToPitch = baseDeltaTime / NeedToDeltaTime;
    needToPitch = Mathf.Min(needToPitch, 1.5f);
    needToPitch = Mathf.Max(needToPitch, 0.5f);
  }

  /// <summary>
  /// If the horse is already on the wait frame, it shows that frame at once. Otherwise it advances
  /// one frame per NeedDeltaTime through the normal cycle until it reaches it.
  /// </summary>
  public void HorseWait() {
    isRunning = false;
    prepareWait = true;
    if (HorseIndex == horseWaitIndex) {
      isWaiting = true;
      prepareWait = false;
      LoadImg(horseRunPath, horseWaitIndex);
      return;
    }
    deltaTime += Time.deltaTime;
    if (deltaTime < NeedDeltaTime) {
      return;
    }
    deltaTime = 0.0f;
    HorseRunNext();
  }

  /// <summary>
  /// The Vector3 becomes a Vector4 with w 0, so the matrix applies rotation and scale but not
  /// translation. y and z are then taken from the current world position. The move eases in and out
  /// (type 7).
  /// </summary>
  public void HorsePosChange(float x, float dt, int adds, bool isSpeed) {
    HorseSpeedShow(isSpeed);
    addSpeed = adds;
    ChangeSpeed();
    Vector3 tempPos = new Vector3(x, 0, 0);
    movePos = tempPos;
    tempPos = this.transform.localToWorldMatrix * tempPos;
    tempPos = new Vector3(tempPos.x, this.transform.position.y, this.transform.position.z);
    MoveToWithMoveType(this.gameObject, tempPos, dt, 7);
  }

  /// <summary>
  /// Targets x plus dt seconds at speed, and queues a five-second linear coast at that speed to
  /// lastPos, which onComplete starts. E.g. x 100, dt 2, speed 50 tweens to 200, then coasts to
  /// 450.
  /// </summary>
  public void HorsePosChangeWhenEnd(float x, float dt, float speed, int adds, bool isSpeed) {
    HorseSpeedShow(isSpeed);
    addSpeed = adds;
    ChangeSpeed();
    runForceSpeed = speed;
    needRunForce = true;
    Vector3 tempPos = new Vector3(x + speed * dt, 0, 0);
    lastPos = new Vector3(tempPos.x + runForceSpeed * 5, 0, 0);
    movePos = tempPos;
    tempPos = this.transform.localToWorldMatrix * tempPos;
    tempPos = new Vector3(tempPos.x, this.transform.position.y, this.transform.position.z);
    MoveToWithMoveType(this.gameObject, tempPos, dt, 1);
  }

  public void HorseSpeedShow(bool show) {
    if (show) {
      speedImg.SetActive(true);
    } else {
      speedImg.SetActive(false);
    }
  }

  /// <summary>
  /// Extends the current move by speed times the remaining moveTime, keeps the same end time, and
  /// queues the same five-second coast.
  /// </summary>
  public void ScreenStop(float speed) {
    runForceSpeed = speed;
    needRunForce = true;
    Vector3 tempPos = new Vector3(movePos.x + runForceSpeed * moveTime, 0, 0);
    movePos = tempPos;
    lastPos = new Vector3(tempPos.x + runForceSpeed * 5, 0, 0);
    tempPos = this.transform.localToWorldMatrix * tempPos;
    tempPos = new Vector3(tempPos.x, this.transform.position.y, this.transform.position.z);
    MoveToWithMoveType(this.gameObject, tempPos, moveTime, 1);
  }

  /// <summary>
  /// Kill(false) stops the running tween without completing it, so its onComplete does not run.
  /// type picks the ease; 1 and unknown values give linear.
  /// </summary>
  public void MoveToWithMoveType(GameObject obj, Vector3 vec, float dt, int type) {
    moveTime = dt;
    tweener.Kill(false);
    tweener = obj.transform.DOMove(vec, dt).SetUpdate(true);
    switch (type) {
      case 1:
        tweener = tweener.SetEase(Ease.Linear);
        break;
      case 2:
        tweener = tweener.SetEase(Ease.InSine);
        break;
      case 3:
        tweener = tweener.SetEase(Ease.OutSine);
        break;
      case 4:
        tweener = tweener.SetEase(Ease.InOutSine);
        break;
      case 5:
        tweener = tweener.SetEase(Ease.InQuad);
        break;
      case 6:
        tweener = tweener.SetEase(Ease.OutQuad);
        break;
      case 7:
        tweener = tweener.SetEase(Ease.InOutQuad);
        break;
      case 8:
        tweener = tweener.SetEase(Ease.InCubic);
        break;
      case 9:
        tweener = tweener.SetEase(Ease.OutCubic);
        break;
      case 10:
        tweener = tweener.SetEase(Ease.InOutCubic);
        break;
      case 11:
        tweener = tweener.SetEase(Ease.InQuart);
        break;
      case 12:
        tweener = tweener.SetEase(Ease.OutQuart);
        break;
      case 13:
        tweener = tweener.SetEase(Ease.InOutQuart);
        break;
      case 14:
        tweener = tweener.SetEase(Ease.InQuint);
        break;
      case 15:
        tweener = tweener.SetEase(Ease.OutQuint);
        break;
      case 16:
        tweener = tweener.SetEase(Ease.InOutQuint);
        break;
      case 17:
        tweener = tweener.SetEase(Ease.InExpo);
        break;
      case 18:
        tweener = tweener.SetEase(Ease.OutExpo);
        break;
      case 19:
        tweener = tweener.SetEase(Ease.InOutExpo);
        break;
      case 20:
        tweener = tweener.SetEase(Ease.InCirc);
        break;
      default:
        tweener = tweener.SetEase(Ease.Linear);
        break;
    }
    // When a move ends, the target interval and pitch go back to normal. needRunForce is cleared
    // first, so a queued coast starts only once.
    tweener.onComplete = () => {
      NeedToDeltaTime = baseDeltaTime;
      needToPitch = 1f;
      if (needRunForce == true) {
        needRunForce = false;
        Vector3 tempPos = new Vector3(lastPos.x, 0, 0);
        tempPos = this.transform.localToWorldMatrix * tempPos;
        tempPos = new Vector3(tempPos.x, this.transform.position.y, this.transform.position.z);
        MoveToWithMoveType(this.gameObject, tempPos, 5.0f, 1);
      }
    };
    tweener = tweener.SetEase(Ease.Linear);
  }

  public void LoadImg(string path, int index) {
    if (isDebugMode) {
      LoadImgWithoutAB(path, index);
    } else {
      LoadImgWithAB(horseRunAb, path, index);
    }
  }

  public void speedLoadImg(string path, int index) {
    if (isDebugMode) {
      speedLoadImgWithoutAB(path, index);
    } else {
      speedLoadImgWithAB(horseRunAb, path, index);
    }
  }

  private void LoadImgWithAB(AssetBundle ab, string path, int index) {
    string tempStr = path;
    tempStr += index.ToString();
    tempStr += ".png";
    API.SetImageWithAssetBundle(ab, tempStr, this.gameObject);
    // The Image takes each frame's own pixel size.
    this.GetComponent<Image>().SetNativeSize();
  }

  private void LoadImgWithoutAB(string path, int index) {
    string tempStr = path;
    tempStr += index.ToString();
    tempStr += ".png";
    Sprite tempSprite = API.LoadSprite(tempStr);
    API.SetImageWithAssetBundle(tempSprite, this.gameObject);
    this.GetComponent<Image>().SetNativeSize();
  }

  private void speedLoadImgWithAB(AssetBundle ab, string path, int index) {
    string tempStr = path;
    tempStr += index.ToString();
    tempStr += ".png";
    Sprite tempSprite = API.LoadSprite(tempStr);
    API.SetImageWithAssetBundle(tempSprite, speedImg.gameObject);
    this.speedImg.GetComponent<Image>().SetNativeSize();
  }

  private void speedLoadImgWithoutAB(string path, int index) {
    string tempStr = path;
    tempStr += index.ToString();
    tempStr += ".png";
    Sprite tempSprite = API.LoadSprite(tempStr);
    API.SetImageWithAssetBundle(tempSprite, speedImg.gameObject);
    this.speedImg.GetComponent<Image>().SetNativeSize();
  }
}
