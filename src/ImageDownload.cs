using UnityEngine;
using System.IO;
using System.Collections;
using UnityEngine.UI;


/// <summary>
/// Image download.用于下载图像，并设置填充某个图像
/// </summary>
public class ImageDownload : MonoBehaviour {
	/// <summary>
	/// Awake resets this value, and ImgLoad appends the file name to it, so one instance serves one
	/// image.
	/// </summary>
	public string filepath;

    private Image setImage;
    private Image loadingImage;
    private string picurl;
    private string picname;
	private Texture2D img;
	private Texture2D localImg;
	
	private WWW downloadOperation = null;
	
	


	void Awake()
	{
		filepath = API.AssetRoot + "/ChatImg/";
	}
	// Update is called once per frame
	void Update () {

		if (downloadOperation!=null && 
			!downloadOperation.isDone && 
			loadingImage != null)
		{
			loadingImage.fillAmount = downloadOperation.progress;
		}
	}
    /// <summary>
    /// Gets the pic.
    /// </summary>
	public void ImgLoad(GameObject goSet,GameObject goLoad,string imgurl)
	{


		if (!Directory.Exists(filepath))
		{
			Directory.CreateDirectory(filepath);
		}

		string[] urlParts = imgurl.Split('/');//按'/'分割图片url,取出图片的名字
		picname=Path.GetFileName(urlParts[5]);//取到头像图片的名字
		Debug.Log(picname);
		filepath = filepath+picname;//本地保存图片的路径
		
		//初始化
		setImage = goSet.GetComponent<Image>();
		loadingImage = goLoad.GetComponent<Image>();
		picurl = imgurl;
		
		if (!File.Exists(filepath))
		{
			StartCoroutine(DownLoadTexture(picurl,GetPicType.DownLoad));
		}
		else
		{
			// The cached file is also read through WWW, so it needs the file URL scheme.
			filepath = "file:///" + filepath;
			StartCoroutine(DownLoadTexture(filepath,GetPicType.LocalLoad));
		}	
	}

    /// <summary>
    /// Downs the load texture.
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="getType">Get type.</param>
	IEnumerator DownLoadTexture(string url, GetPicType getType) {
		downloadOperation = new WWW(url);
		//当下载完毕后会继续执行
		yield return downloadOperation;
		
		if (downloadOperation != null && downloadOperation.isDone && downloadOperation.error == null) {
			switch (getType)
			{

			case GetPicType.DownLoad:

				img = downloadOperation.texture; 

				Texture2D tempImage = img;
				if(tempImage!= null)
				{
					byte[] pngBytes = tempImage.EncodeToPNG();
					// Re-encoded as PNG, whatever the original format was.
					File.WriteAllBytes(filepath, pngBytes);
					//创建Sprite
					Sprite sprite = Sprite.Create(tempImage,new Rect(0,0,tempImage.width,tempImage.height),Vector2.zero);  															
					//赋值给image的Sprite
					setImage.sprite = sprite;
				}
				break;
			case GetPicType.LocalLoad:
				//如果此张图片已经下载过,直接使用WWW类进行本地磁盘的访问
				localImg = downloadOperation.texture;
				tempImage = localImg;
				if(tempImage!= null)
				{
					Sprite sprite = Sprite.Create(tempImage,new Rect(0,0,tempImage.width,tempImage.height),Vector2.zero);  								
					setImage.sprite = sprite;
				}
			
				break;
			default:
				tempImage = null;
				break;
			}
		}
		downloadOperation.Dispose();
		// Loaded or failed, the loader goes and the bar empties. Destroy takes effect at the end of
		// the frame, so resetting fillAmount on the next line still runs.
		Destroy(this.gameObject);
		loadingImage.fillAmount = 0;
	}
}
