// The start: plays the engine's part for the chat scene. It builds the scene (ChatScene), gives the
// Lua side's callbacks as functions that print what they receive, logs in to the chat server at
// 127.0.0.1:PORT, runs the player loop at about 30 frames a second and takes the player's lines
// from its input: click PATH, hold PATH, type PATH TEXT, drag PATH DX DY, show [PATH], quit. A PATH
// segment may end in #N: the N-th object of that name under its parent, counting from 1.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SLua;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: Example USERID PORT [IMG] [PHONE] [SESSION]");
            return;
        }
        GameObject chat = ChatScene.Build();
        MsgBoxMgr box = chat.GetComponent<HWChatMain>().MsgBoxMgr;
        box.ShowPromptCallBack = Lua("ShowPromptCallBack");
        box.UpdateGoldCallBack = Lua("UpdateGoldCallBack");
        box.CheckMailCallBack = Lua("CheckMailCallBack");
        box.GiftChatCallBack = Lua("GiftChatCallBack");
        // The picture upload goes to a loopback address, never the code's own host: CHAT_UPLOAD_URL,
        // or port PORT+1 of 127.0.0.1. The file dialog answers the file that COMDLG32_FILE names.
        box.transform.Find("Btn_Img").GetComponent<OpenFileDialog>().UploadUrl = Environment.GetEnvironmentVariable("CHAT_UPLOAD_URL")
            ?? "http://127.0.0.1:" + (int.Parse(args[1]) + 1) + "/File/chatupload";
        Host.Frame();
        chat.GetComponent<ChatMsgMgr>().InitInfoAndLogin(int.Parse(args[0]), Arg(args, 2), Arg(args, 3), Arg(args, 4),
            "127.0.0.1", int.Parse(args[1]));

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            lines.Enqueue("quit");
        }) { IsBackground = true }.Start();

        Stopwatch frame = new Stopwatch();
        while (true)
        {
            frame.Restart();
            while (lines.TryDequeue(out string line))
            {
                bool go = true;
                try { go = Handle(line); }
                catch (Exception e) { Console.WriteLine(e.Message); }
                if (!go)
                {
                    Host.Quit();
                    Host.Reset();
                    return;
                }
            }
            Host.Frame(1f / 30);
            Thread.Sleep(Math.Max(0, 33 - (int)frame.ElapsedMilliseconds));
        }
    }

    static string Arg(string[] args, int i)
    {
        return args.Length > i ? args[i] : string.Empty;
    }

    static LuaFunction Lua(string name)
    {
        return new LuaFunction(a => Console.WriteLine("Lua " + name + "(" + string.Join(", ", a) + ")"));
    }

    /// <summary>One player line; false on quit.</summary>
    static bool Handle(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        if (words[0] == "quit") return false;
        GameObject go = words.Length > 1 ? Find(words[1]) : null;
        if (words.Length > 1 && go == null)
        {
            Console.WriteLine("no active object at " + words[1]);
            return true;
        }
        switch (words[0])
        {
            case "click":
                Host.Click(go);
                break;
            case "hold":
                // GestureEvent times a hold by the clock, so frames run for a second of real time.
                Host.PointerEnter(go);
                Host.PointerDown(go);
                for (Stopwatch held = Stopwatch.StartNew(); held.ElapsedMilliseconds < 1000; Thread.Sleep(33)) Host.Frame(1f / 30);
                Host.PointerUp(go);
                break;
            case "type":
                InputField field = go.GetComponent<InputField>();
                field.text = words.Length > 2 ? words[2] : string.Empty;
                field.onEndEdit.Invoke(field.text);
                break;
            case "drag":
                string[] d = words[2].Split(' ');
                Host.Drag(go, new Vector2(float.Parse(d[0]), float.Parse(d[1])), 5);
                break;
            case "show":
                foreach (GameObject top in go != null ? new[] { go } : Host.AllObjects().Where(g => g.transform.parent == null).ToArray())
                    Show(top, 0);
                break;
            default:
                Console.WriteLine("commands: click PATH | hold PATH | type PATH TEXT | drag PATH DX DY | show [PATH] | quit");
                break;
        }
        return true;
    }

    /// <summary>The active object at path from an active root; a segment "name#N" is the N-th child of that name.</summary>
    static GameObject Find(string path)
    {
        Transform[] level = Host.AllObjects().Where(g => g.transform.parent == null && g.activeInHierarchy).Select(g => g.transform).ToArray();
        Transform found = null;
        foreach (string segment in path.Trim('/').Split('/'))
        {
            string name = segment;
            int mark = segment.LastIndexOf('#'), n;
            if (mark < 0 || !int.TryParse(segment.Substring(mark + 1), out n)) n = 1;
            else name = segment.Substring(0, mark);
            found = level.Where(t => t != null && t.name == name).Skip(n - 1).FirstOrDefault();
            if (found == null) return null;
            level = Enumerable.Range(0, found.childCount).Select(found.GetChild).ToArray();
        }
        return found.gameObject.activeInHierarchy ? found.gameObject : null;
    }

    /// <summary>The active objects under go, indented, with their texts: the screen.</summary>
    static void Show(GameObject go, int depth)
    {
        if (!go.activeSelf) return;
        string line = new string(' ', depth * 2) + go.name;
        Text text = go.GetComponent<Text>();
        if (text != null) line += " \"" + text.text + "\"";
        InputField field = go.GetComponent<InputField>();
        if (field != null) line += " [" + field.text + "]";
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) line += toggle.isOn ? " (on)" : " (off)";
        Console.WriteLine(line);
        for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1);
    }
}
