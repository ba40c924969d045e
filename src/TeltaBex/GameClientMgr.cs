/*
 * Keeps one TCP connection to a game server for Lua code. Incoming bytes are decoded as UTF-8 on
 * the socket's read thread, collected in receiveBuffer and split on ';' into entries of
 * receiveList, which Update hands to luaCallBack on the main thread. Outgoing text goes either to
 * a new background thread per message or, for messages carrying a type 4 marker, into waitSendMsg,
 * which Update flushes once per frame and the next send thread also takes along. Update also polls
 * the link every three seconds when a disconnect callback is set and sends a heartbeat after
 * thirty quiet seconds; LinkServer must run first, as it creates the socket.
 */
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using SLua;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace TeltaBex
{
    [CustomLuaClass]
    public class GameClientMgr : MonoBehaviour
    {

        /// <summary>
        /// Static, shared by every instance; setIP changes them for the next LinkServer.
        /// </summary>
        public static string IP = "127.0.0.1";
        public static int PORT = 1234;
        private Socket m_Socket;
        /// <summary>
        /// Only the first 1024 bytes are ever filled, as both BeginReceive calls ask for 1024.
        /// </summary>
        private byte[] readBuff = new byte[4096];
        private List<string> receiveList = new List<string>();
        private string receiveString;
        /// <summary>
        /// Text received but not yet ended by ';'; it carries a message split across reads into the
        /// next parseBuffer.
        /// </summary>
        private string receiveBuffer;

        private bool isReceive = false;

        private bool checkDisconnect = false;

        private DateTime checkTime;

        private DateTime sendInterval;
        public int MsgCount;
        public LuaFunction luaCallBack;
        public LuaFunction disconnectCallBack;

        /// <summary>
        /// Batched type 4 messages waiting to go out; SendMsg appends to it, and Update and
        /// SendThread take and clear it under waitSendLock.
        /// </summary>
        private string waitSendMsg = string.Empty;
        private readonly object waitSendLock = new object();
        // Keeps the bytes of a character split between two reads until the next read.
        private Decoder decoder = Encoding.UTF8.GetDecoder();

        /// <summary>
        /// Takes effect only on the next LinkServer; an open connection is left as is.
        /// </summary>
        public void setIP(string ip, int port)
        {
            IP = ip;
            PORT = port;
        }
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
            Application.runInBackground = true;
            API.gameClientMgr = this;
        }

        /// <summary>
        /// Runs on its own background thread per message: the message goes first, followed by any
        /// batched text, in one BeginSend. Example: msg "a;" with "b;" waiting sends "a;b;" and
        /// empties the batch.
        /// </summary>
        void SendThread(object msg)
        {
            try
            {
                string msgStr = (string)msg;
                lock (waitSendLock)
                {
                    msgStr += waitSendMsg;
                    waitSendMsg = string.Empty;
                }
                byte[] buff = System.Text.Encoding.UTF8.GetBytes(msgStr);
                m_Socket.BeginSend(buff, 0, buff.Length, SocketFlags.None, null, m_Socket);
            }
            catch (Exception e)
            {
                // Errors are logged here instead of leaving the thread unhandled.
                UnityEngine.Debug.LogError(e.Message + "   " + e.StackTrace);
            }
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
            // Clearing this first stops Update from polling, heartbeating, delivering or flushing
            // until LinkServer runs again.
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
            if (disconnectCallBack != null)
            {
                if ((DateTime.Now - checkTime).TotalSeconds > 3)
                {
                    if (!isDisconnect())
                    {
                        return;
                    }
                    // The timer restarts only after a check that found the link up.
                    checkTime = DateTime.Now;
                }
            }
            // The heartbeat ends with ';', the separator parseBuffer splits on; SendMsg resets
            // sendInterval, so it goes only after thirty seconds without a send.
            if ((DateTime.Now - sendInterval).TotalSeconds > 30)
            {
                sendInterval = DateTime.Now;
                SendMsg("{\"type\" : \"heart\"};");
            }
            lock (receiveList)
            {
                // Example: MsgCount 3 and seven entries call luaCallBack(3, list) for the four new
                // ones and set MsgCount to 7; the call holds the lock, so parseBuffer waits to add
                // entries until it returns.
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
            // Flushes batched type 4 messages at most once per frame, so several queued in one
            // frame go out in one BeginSend, e.g. "A;" and "B;" as "A;B;".
            if (waitSendMsg.Length > 0 && m_Socket != null)
            {
                try
                {
                    byte[] buff;
                    lock (waitSendLock)
                    {
                        buff = System.Text.Encoding.UTF8.GetBytes(waitSendMsg);
                        waitSendMsg = string.Empty;
                    }
                    m_Socket.BeginSend(buff, 0, buff.Length, SocketFlags.None, null, m_Socket);
                }
                catch (Exception)
                {
                    // On failure the waiting text is dropped, not retried.
                    waitSendMsg = string.Empty;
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
            return receiveList;
        }

        public void SendMsg(string msg)
        {
            // When the link is down the disconnect callback is called directly and nothing is
            // sent; the socket stays open and polling keeps running.
            if (!m_Socket.Connected)
            {
                Debug.Log("与游戏服务器断开连接");
                if (disconnectCallBack != null)
                {
                    disconnectCallBack.call();
                }

                return;
            }
            try
            {
                // Set for every message, batched or not, so both delay the heartbeat.
                sendInterval = DateTime.Now;
                // Matches only this exact spelling, with no space after the colon; other messages
                // leave at once on a new thread.
                if (msg.Contains("{\"type\":4,"))
                {
                    //高频发送的挂机奖励唤醒消息,延迟发送
                    lock (waitSendLock)
                    {
                        waitSendMsg += msg;
                    }
                }
                else
                {
                    // Each non-batched message gets its own thread, which also carries any waiting
                    // batch with it.
                    Thread sendThread = new Thread(new ParameterizedThreadStart(SendThread));
                    sendThread.IsBackground = true;
                    sendThread.Start(msg);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public void DoReceiveBuffer(int recvCount)
        {
            // The decoder joins a multibyte UTF-8 character split across two reads; the text is
            // kept as sent, whitespace included.
            char[] chars = new char[decoder.GetCharCount(readBuff, 0, recvCount)];
            decoder.GetChars(readBuff, 0, recvCount, chars, 0);
            string newData = new string(chars);
            // Appending before parsing lets a message whose ';' arrives in a later read be
            // completed there.
            receiveBuffer += newData;
            parseBuffer();
        }

        /// <summary>
        /// Moves every ';'-ended message from receiveBuffer to receiveList without its ';' and
        /// keeps the rest, recursing once per message. Example: "a;b;c" adds "a" and "b" and leaves
        /// "c"; ";;" adds two empty entries.
        /// </summary>
        void parseBuffer()
        {
            int seekIndex = receiveBuffer.IndexOf(';');
            if (seekIndex != -1)
            {
                string popStr = receiveBuffer.Substring(0, seekIndex);
                receiveBuffer = receiveBuffer.Substring(seekIndex + 1);
                lock (receiveList)
                {
                    receiveList.Add(popStr);
                }
                parseBuffer();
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
                DoReceiveBuffer(count);
                isReceive = true;
                // The next read starts only after this one is parsed, so reads never overlap on
                // readBuff.
                socket.BeginReceive(readBuff, 0, 1024, 0, ReceiveCallBack, socket);

            }
            catch (System.Exception ex)
            {
                // Also reached when Close or LinkServer closed the socket under the read: a closed
                // socket has no end point, so the log names the error, and nothing is rethrown on
                // this socket thread.
                receiveString = ex.Message + "游戏服务器断开连接";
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
            // Pending sends, partial text, decoder state and stored entries from the old link are
            // cleared so nothing from it mixes into the new one.
            waitSendMsg = string.Empty;
            receiveBuffer = string.Empty;
            decoder.Reset();
            CleanMsgList();
            m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Connect blocks the caller until the server answers and throws if it cannot, after
            // the old state is already cleared.
            m_Socket.Connect(IP, PORT);
            m_Socket.BeginReceive(readBuff, 0, 1024, 0, ReceiveCallBack, m_Socket);
            checkDisconnect = true;
            // Starts the three-second poll timer; sendInterval is not reset, so on a first link a
            // heartbeat goes out on the first Update.
            checkTime = DateTime.Now;
        }

    }
}
