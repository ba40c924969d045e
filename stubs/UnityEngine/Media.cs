// Stand-in for the engine (UnityEngine): textures, sprites, sound, materials, WWW, Resources and
// asset bundles. Images decode and encode through StbImageSharp / StbImageWriteSharp; http goes
// over the network (the tests use loopback only); a bundle is a folder on disk.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>RGBA pixels, rows from the top.</summary>
    public class Texture2D : Texture
    {
        internal byte[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new byte[width * height * 4];
        }
        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageResult img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = img.Width; height = img.Height; pixels = img.Data;
                return true;
            }
            catch (Exception) { return false; }
        }
        internal static Texture2D Decode(byte[] data)
        {
            Texture2D t = new Texture2D(2, 2);
            return data != null && t.LoadImage(data) ? t : null;
        }
        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
        public byte[] EncodeToJPG(int quality = 75)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture.name };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>A clip from a file: a RIFF WAV gives its length, any other file one second.</summary>
        internal static AudioClip FromFile(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            float length = 1f;
            if (b.Length >= 44 && b[0] == 'R' && b[1] == 'I' && b[8] == 'W')
            {
                int byteRate = BitConverter.ToInt32(b, 28);
                if (byteRate > 0) length = (float)(b.Length - 44) / byteRate;
            }
            return new AudioClip { name = Path.GetFileNameWithoutExtension(path), length = length };
        }
    }

    /// <summary>Plays silently: isPlaying until Stop or until the clip's length has passed (unless it loops).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        float endTime = -1;
        public bool isPlaying { get { return endTime >= 0 && (loop || Time.time < endTime); } }
        public void Play() { endTime = clip == null ? -1 : Time.time + clip.length; }
        public void Stop() { endTime = -1; }
        /// <summary>
        /// Does nothing in this stub, while Unity plays the given clip once on top of whatever is
        /// already playing.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
    }

    static class Assets
    {
        static readonly string[] Extensions = { "", ".png", ".jpg", ".wav", ".mp3", ".ogg" };
        internal static string FindFile(string folder, string path)
        {
            foreach (string ext in Extensions)
            {
                string p = Path.Combine(folder, path + ext);
                if (File.Exists(p)) return p;
            }
            string name = Path.GetFileName(path);
            return Directory.Exists(folder) ? Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
                .FirstOrDefault(f => Path.GetFileName(f) == name || Path.GetFileNameWithoutExtension(f) == name) : null;
        }
        internal static Object Load(string file, Type type)
        {
            if (file == null) return null;
            if (type == typeof(AudioClip)) return AudioClip.FromFile(file);
            Texture2D tex = Texture2D.Decode(File.ReadAllBytes(file));
            if (tex == null) return null;
            tex.name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return tex;
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
    }

    public static class Resources
    {
        /// <summary>The project's Resources folder.</summary>
        public static string folder = Host.DataFolder + "/Resources";
        /// <summary>
        /// Also finds a path given with its extension, and a bare file name anywhere under the
        /// folder. Unity accepts only the path relative to Resources, without the extension.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) { return Assets.Load(Assets.FindFile(folder, path), systemTypeInstance); }
        /// <summary>
        /// If T is not AudioClip, Texture, Texture2D, Sprite or a base type of Sprite, the cast
        /// throws here, whereas Unity returns null for an asset of the wrong type.
        /// </summary>
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
    }

    /// <summary>A folder on disk standing for the bundle; assets are found by path or by file name.</summary>
    public class AssetBundle : Object
    {
        string folder;
        public static AssetBundle LoadFromFile(string path)
        {
            return Directory.Exists(path) ? new AssetBundle { folder = path, name = Path.GetFileName(path) } : null;
        }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type) { return Assets.Load(Assets.FindFile(folder, name), type); }
        /// <summary>
        /// Empty in this stub, so nothing is released, whereas Unity unloads the bundle and, when
        /// passed true, also its loaded assets.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();
        public void AddField(string fieldName, string value) { content.Add(new StringContent(value), fieldName); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            ByteArrayContent part = new ByteArrayContent(contents);
            part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            content.Add(part, fieldName, fileName);
        }
    }

    /// <summary>file:// reads the file; http:// asks the server (GET, or POST with a form) in the background.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> task;
        public string url { get; private set; }
        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("file://"))
            {
                string path = url.Substring("file://".Length);
                if (path.StartsWith("//")) path = path.Substring(1);
                task = Task.FromResult(File.Exists(path) ? File.ReadAllBytes(path) : null);
                if (!File.Exists(path)) error = "Couldn't open file " + path;
            }
            else task = Fetch(url, form);
        }
        async Task<byte[]> Fetch(string address, WWWForm form)
        {
            try
            {
                HttpResponseMessage r = form == null ? await client.GetAsync(address) : await client.PostAsync(address, form.content);
                if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                return await r.Content.ReadAsByteArrayAsync();
            }
            catch (Exception e) { error = e.Message; return null; }
        }
        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>
        /// Jumps straight from 0 to 1 here, while Unity reports the download's progress in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get; private set; }
        public byte[] bytes { get { return task.Result ?? new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.Decode(task.Result); } }
        public void Dispose() { }
    }
}
