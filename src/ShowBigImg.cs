/*
 * Opens an enlarged image view by instantiating BigImgPre. It then creates a separate LoadHead
 * object whose ImageDownload loads ImgUrl, given the children found at ImagePath and
 * ImageLoadingPath.
 */
using static HWChatTool;
using UnityEngine;
using UnityEngine.UI;
public class ShowBigImg : MonoBehaviour
{
    public GameObject BigImgPre;
    public string ImgUrl;
    public string ImagePath = "Bg/Image";
    public string ImageLoadingPath = "Bg/Image/Image_Loading";
    public void ShowBig()
    {
        GameObject go = GameObject.Instantiate(BigImgPre);
        GameObject img = new GameObject("LoadHead");
        ImageDownload imageDownload = img.AddComponent<ImageDownload>();
        imageDownload.ImgLoad(HWChatTool.FindGo(go, ImagePath), HWChatTool.FindGo(go, ImageLoadingPath), ImgUrl);
    }          

}
