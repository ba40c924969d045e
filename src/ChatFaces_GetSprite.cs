using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 聊天表情: shows face n of Faces on this object's Image.
/// </summary>
public class ChatFaces_GetSprite : MonoBehaviour
{
    public Sprite[] Faces;

    public void SetFace(int faceID)
    {
        GetComponent<Image>().sprite = Faces[faceID];
    }
}
