using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;

public class HeadImgSet : MonoBehaviour {
  public string filepath;
  Image image;
  string picurl;
  string picname;
  Texture2D img;
  Texture2D localImg;

  void Awake() {
    filepath = API.AssetRoot + "/HeadImg/";
  }

  public void HeadImgLoad(GameObject go, string imgurl) {
    if (!Directory.Exists(filepath)) {
      Directory.CreateDirectory(filepath);
    }
    string[] urlParts = imgurl.Split('/');
    // The URL needs at least six slash-separated parts; after a scheme, the empty part between its
    // two slashes counts toward the six.
    picname = urlParts[5];
    filepath = filepath + picname + ".png";
    image = go.GetComponent<Image>();
    picurl = imgurl;
    if (!File.Exists(filepath)) {
      StartCoroutine(DownLoadTexture(picurl, GetPicType.DownLoad));
    } else {
      filepath = "file:///" + filepath;
      StartCoroutine(DownLoadTexture(filepath, GetPicType.LocalLoad));
    }
  }

  IEnumerator DownLoadTexture(string url, GetPicType getType) {
    WWW www = new WWW(url);
    yield return www;
    if (www.isDone && www.error == null) {
      switch (getType) {
        case GetPicType.DownLoad:
          img = www.texture;
          Texture2D tempImage = img;
          if (tempImage != null) {
            byte[] pngBytes = tempImage.EncodeToPNG();
            // In the DownLoad case filepath is still the plain path, so the PNG is written where
            // HeadImgLoad looks for it next time.
            File.WriteAllBytes(filepath, pngBytes);
            Sprite tempSprite = Sprite.Create(tempImage, new Rect(0, 0, tempImage.width, tempImage.height), Vector2.zero);
            image.sprite = tempSprite;
          }
          break;
        case GetPicType.LocalLoad:
          localImg = www.texture;
          tempImage = localImg;
          if (tempImage != null) {
            Sprite tempSprite = Sprite.Create(tempImage, new Rect(0, 0, tempImage.width, tempImage.height), Vector2.zero);
            image.sprite = tempSprite;
          }
          break;
        default:
          tempImage = null;
          break;
      }
    }
    www.Dispose();
    // Loaded or failed, this destroys the GameObject the component sits on.
    Destroy(gameObject);
  }
}
