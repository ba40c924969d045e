/*
 * Lets the user pick a PNG or JPG in the Win32 open-file dialog and loads it as a texture. It then
 * re-encodes the image as JPEG, uploads it as form data, and passes a download URL built from the
 * server's reply to the chat's image sender. WindowDll holds the native binding. OpenFileDialog
 * runs the whole sequence as one coroutine started by OpenFile, so the dialog, the file load and
 * the upload happen in that order, each waiting on the one before.
 */
using System.Runtime.InteropServices;
using System;
using System.IO;
using UnityEngine;

public class WindowDll
{
    [DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);
    public static bool GetOpenFileName1([In, Out] OpenFileName ofn)
    {
        return GetOpenFileName(ofn);
    }
}

public class OpenFileDialog : MonoBehaviour
{
    private System.Collections.IEnumerator openFile()
    {
        OpenFileName ofn = new OpenFileName();
        ofn.structSize = Marshal.SizeOf(ofn);
        // Display name and pattern pairs are separated by NUL characters, and the list ends with a
        // double NUL.
        ofn.filter = "PNG\0*.png\0JPG\0*.jpg\0\0";
        // The file and title strings act as buffers, and their lengths tell the dialog how many
        // characters it may write.
        ofn.file = new string(new char[256]);
        ofn.maxFile = ofn.file.Length;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;
        string path = Application.streamingAssetsPath;
        // The Unity path uses forward slashes, so they are swapped for backslashes to give a
        // Windows-style initial directory.
        path = path.Replace('/', '\\');
        ofn.initialDir = path;
        ofn.title = "选择上传的图片";
        ofn.defExt = "JPG";
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;
        if (WindowDll.GetOpenFileName(ofn))
        {
            Debug.Log("选择的图片地址: {0}" + ofn.file);
            WWW picW = new WWW("file://" + ofn.file);
            yield return picW;
            if (picW.error == null)
            {
                Texture2D texture = picW.texture;
                Debug.Log("Width = " + texture.width);
                WWWForm form = new WWWForm();
                string fileName = DateTime.Now.Millisecond + ".jpg";
                int compressValue = 75;
                // PNG sources get quality 60 instead of 75, but the uploaded bytes are JPEG either
                // way.
                if (ofn.file.ToLower().Contains(".png"))
                {
                    compressValue = 60;
                }
                form.AddBinaryData("myFile", texture.EncodeToJPG(compressValue), fileName.Trim(), "multipart/form-data");

                WWW www = new WWW(UploadUrl, form);
                yield return www;
                if (www.error != null)
                {
                    // A failed upload ends the coroutine without sending anything to the chat.
                    yield break;
                }
                string uploadFileName = www.text.Trim();
                Debug.Log("上传成功返回：" + uploadFileName);
                string url = "http://chat.example/Uploads/Download/mini_" + uploadFileName;
                HWChatTool.HWChatMain.MsgBoxMgr.SendChatImg(url);
            }
        }
    }
    public string UploadUrl = "http://chat.example/File/chatupload";

    public void OpenFile()
    {
        StartCoroutine(openFile());

    }

}
