/*
 * Keeps one TCP connection to a chat server for Lua code. LinkServer connects and starts an
 * asynchronous read loop whose callback, on a socket thread, decodes each read as UTF-8 and
 * appends it to receiveList. Update runs on the main thread: once a link exists it polls the
 * connection every three seconds when a disconnect callback is set, sends a heartbeat after thirty
 * quiet seconds and hands new entries to luaCallBack. receiveList is shared by the two threads and
 * guarded by a lock on itself. LinkServer must run before SendMsg, as it creates the socket.
 */
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using SLua;
using System.Collections.Generic;
using System.Text;

namespace TeltaBex
{
    [CustomLuaClass]
    public class ChatClientMgr : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance shares the address and port that LinkServer connects to.
        /// </summary>
        public static string IP = "127.0.0.1";
        public static int PORT = 1234;
        private Socket m_Socket;
        /// <summary>
        /// Each read fills at most these 1024 bytes; longer data arrives over several reads and so
        /// as several list entries.
        /// </summary>
        private byte[] readBuff = new byte[1024];
        private List<string> receiveList = new List<string>();
        // Keeps the bytes of a character split between two reads until the next read.
        private Decoder decoder = Encoding.UTF8.GetDecoder();

        private string receiveString;

        private bool isReceive = false;

        private bool checkDisconnect = false;

        private DateTime checkTime;

        private DateTime sendInterval;
        /// <summary>
        /// Number of receiveList entries already handed to luaCallBack; Update compares it with the
        /// list's count to find new ones.
        /// </summary>
        public int MsgCount;
        public LuaFunction luaCallBack;
        public LuaFunction disconnectCallBack;

        public bool Connected()
        {
            if (m_Socket == null)
            {
                return false;
            }
            return m_Socket.Connected;
        }
        void Start()
        {
            // Keeps Update, and so heartbeats and message delivery, running while the application
            // is not focused.
            Application.runInBackground = true;
            API.chatMgr = this;
        }

        private bool isDisconnect()
        {
            bool connected = Connected();
            if (!connected)
            {
                disconnect();
            }
            return connected;
        }

        private void disconnect()
        {
            // Clearing this first stops Update from polling, heartbeating or delivering until
            // LinkServer runs again.
            checkDisconnect = false;
            if (m_Socket != null)
            {
                m_Socket.Close();
            }

            isReceive = true;
            if (disconnectCallBack != null)
            {
                disconnectCallBack.call();
            }
        }

        public void Close()
        {
            CleanMsgList();
            // Clearing the callback before disconnect keeps a deliberate close from being reported
            // as a drop.
            disconnectCallBack = null;
            disconnect();
        }
        void Update()
        {
            if (!checkDisconnect)
            {
                return;
            }
            // Polling only happens while a disconnect callback is set; without one a dropped link
            // is noticed only by the read callback or SendMsg.
            if (disconnectCallBack != null)
            {
                if ((DateTime.Now - checkTime).TotalSeconds > 3)
                {
                    // A lost link is closed and reported once, and checkDisconnect turns false, so
                    // the rest of this frame and later frames are skipped.
                    if (!isDisconnect())
                    {
                        return;
                    }
                    // The timer restarts only after a check that found the link up, giving roughly
                    // one check every three seconds.
                    checkTime = DateTime.Now;
                }
            }
            // SendMsg also sets sendInterval, so the heartbeat goes out only after thirty seconds
            // with nothing sent; a send at 10 s pushes the next heartbeat past 40 s.
            if ((DateTime.Now - sendInterval).TotalSeconds > 30)
            {
                sendInterval = DateTime.Now;
                SendMsg("{\"type\" : \"heart\"}");
            }
            lock (receiveList)
            {
                // Example: MsgCount 2 and five entries call luaCallBack(2, list) for the three new
                // ones and set MsgCount to 5. The call holds the lock, so the read callback waits
                // to add entries until it returns.
                if (MsgCount != receiveList.Count)
                {
                    int last = MsgCount;
                    MsgCount = receiveList.Count;
                    if (luaCallBack != null)
                    {
                        luaCallBack.call(last, receiveList);
                    }
                }
            }
        }

        public void CleanMsgList()
        {
            lock (receiveList)
            {
                // MsgCount is reset with the list, so the next entry reaches Lua as (0, list).
                MsgCount = 0;
                receiveList.Clear();
            }
        }

        public List<string> GetMsgList()
        {
            // Returns the live list the read callback appends to, not a copy.
            return receiveList;
        }

        public void SendMsg(string msg)
        {
            // When the link is down the disconnect callback is called directly and nothing is
            // sent; unlike disconnect, the socket is not closed and polling keeps running.
            if (!m_Socket.Connected)
            {
                Debug.Log("与聊天服务器断开连接");
                if (disconnectCallBack != null)
                {
                    disconnectCallBack.call();
                }
                return;
            }
            try
            {
                // Set before sending so Update counts this message as activity and delays the
                // heartbeat.
                sendInterval = DateTime.Now;
                //发送数据
                byte[] buff = System.Text.Encoding.UTF8.GetBytes(msg);
                // Send blocks the calling thread until the bytes are handed to the socket.
                m_Socket.Send(buff);
            }
            catch (System.Exception)
            {

                throw;
            }

        }
        void ReceiveCallBack(IAsyncResult ar)
        {
            // The socket this read was started on; LinkServer may have put a new one in m_Socket.
            Socket socket = (Socket)ar.AsyncState;
            try
            {
                int count = socket.EndReceive(ar);
                // A zero count means the server closed its side; no new read is started, and when
                // this socket is still m_Socket its Connected turns false so Update's next check
                // reports the drop.
                if (count <= 0)
                {
                    socket.Close();
                    isReceive = true;
                    return;
                }
                // Each read becomes one list entry as is, with no framing, so a message split
                // across two reads arrives as two entries; a character split between them goes
                // whole into the second.
                char[] chars = new char[decoder.GetCharCount(readBuff, 0, count)];
                decoder.GetChars(readBuff, 0, count, chars, 0);
                receiveString = new string(chars);
                lock (receiveList)
                {
                    receiveList.Add(receiveString);
                }
                isReceive = true;
                // The next read starts only after this one is decoded and stored, so reads never
                // overlap on readBuff.
                socket.BeginReceive(readBuff, 0, readBuff.Length, 0, ReceiveCallBack, socket);

            }
            catch (System.Exception ex)
            {
                // Also reached when Close or LinkServer closed the socket under the read: a closed
                // socket has no end point, so the log names the error, and nothing is rethrown on
                // this socket thread.
                receiveString = ex.Message + "聊天服务器断开连接";
                Debug.Log(receiveString);
                socket.Close();
                isReceive = true;
            }
        }

        public void LinkServer()
        {
            if (m_Socket != null)
            {
                m_Socket.Close();
                m_Socket = null;
            }
            // Resetting drops a partial character left from the old connection so it cannot prefix
            // the new stream.
            decoder.Reset();
            m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Connect blocks the caller until the server answers and throws if it cannot, leaving
            // checkDisconnect as it was.
            m_Socket.Connect(IP, PORT);
            m_Socket.BeginReceive(readBuff, 0, readBuff.Length, 0, ReceiveCallBack, m_Socket);
            checkDisconnect = true;
            // Starts the three-second poll timer; sendInterval is not reset here, so on a first
            // link a heartbeat goes out on the first Update.
            checkTime = DateTime.Now;
        }

    }
}
