/*
 * Keeps one TCP connection to the chat server and turns its byte stream into a list of
 * semicolon-terminated text messages. Reads run on socket threads: ReceiveCallBack decodes each
 * chunk as UTF-8, and parseBuffer cuts complete messages into receiveList under its lock. Update,
 * on the main thread, hands entries past MsgCount to ChatMsgMgr and the Lua callback, checks the
 * link every 3 s, and sends a heartbeat after 30 s without a send. Outgoing text goes out on a new
 * background thread, except text carrying one specific type prefix, which waits in waitSendMsg.
 * LinkServer must run before SendMsg.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace TeltaBex
{
    [SLua.CustomLuaClass]
    public class ChatScoketMgr : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Static, so setIP on any instance changes the address every instance connects to.
        /// </summary>
        public static string IP = "127.0.0.1";
        public static int PORT = 1234;
        
        /// <summary>
        /// How many entries of receiveList have already been handed to the callbacks.
        /// </summary>
        public int MsgCount;
        public SLua.LuaFunction luaCallBack;
        public SLua.LuaFunction disconnectCallBack;
        public ChatMsgMgr chatMsgMgr;

        private Socket m_Socket;
        private byte[] readBuff = new byte[4096];

        private string receiveString;
        private string receiveBuffer;

        private List<string> receiveList = new List<string>();
        /// <summary>
        /// Queued outgoing text, guarded by waitSendLock because both SendThread and Update take
        /// and clear it.
        /// </summary>
        private string waitSendMsg=string.Empty;
        private readonly object waitSendLock = new object();
        // Keeps the bytes of a character split between two reads until the next read.
        private Decoder decoder = Encoding.UTF8.GetDecoder();

        private bool isReceive;
        /// <summary>
        /// Set by LinkServer and cleared by disconnect. While false, Update does nothing: no
        /// heartbeat, no message delivery, no flushing.
        /// </summary>
        private bool checkDisconnect;
        private System.DateTime checkTime;
        /// <summary>
        /// Time of the last send; a heartbeat goes out once 30 s pass without one.
        /// </summary>
        private System.DateTime sendInterval;

        public void setIP(string ip,int port)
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
            // Keeps the player, and with it Update's delivery and heartbeat, running while the app
            // is unfocused.
            Application.runInBackground = true;
            API.chatSocketMgr = this;
        }

        void SendThread(object msg)
        {
            try
            {
                string msgStr = (string)msg;
                lock (waitSendLock)
                {
                    // Queued text is appended after this message so both go out in one send.
                    msgStr += waitSendMsg;
                    waitSendMsg = string.Empty;
                }
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(msgStr);
                m_Socket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, null, m_Socket);
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError(ex.Message + "   " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns true while connected; otherwise tears the connection down and returns false.
        /// </summary>
        private bool isDisconnect()
        {
            if (!Connected())
            {
                disconnect();
                return false;
            }
            return true;
        }

        void disconnect()
        {
            checkDisconnect = false;
            if (m_Socket != null)
            {
                m_Socket.Close();
            }
            isReceive = true;
            // DisConnect logs in again, so reaching this with a ChatMsgMgr reconnects. Close
            // clears only the Lua callback first, so it reconnects as well.
            if (chatMsgMgr != null)
            {
                chatMsgMgr.DisConnect();
            }
            if (disconnectCallBack != null)
            {
                disconnectCallBack.call();
            }
        }

        public void Close()
        {
            CleanMsgList();
            disconnectCallBack = null;
            disconnect();
        }

        void Update()
        {
            if (!checkDisconnect)
            {
                return;
            }

            if (disconnectCallBack != null || chatMsgMgr != null)
            {
                // Checked at most every 3 s, and only when someone would be told of a drop. On a
                // drop, Update stops for this frame.
                if ((System.DateTime.Now - checkTime).TotalSeconds > 3)
                {
                    if (!isDisconnect())
                    {
                        return;
                    }
                    checkTime = System.DateTime.Now;
                }
            }
            if ((System.DateTime.Now - sendInterval).TotalSeconds > 30)
            {
                sendInterval = System.DateTime.Now;
                // The heartbeat text carries its own semicolon terminator.
                SendMsg("{\"type\" : \"heart\"};");
            }

            lock (receiveList)
            {
                // MsgCount is updated before the calls, which get the start index and the whole
                // list. With MsgCount 2 and 5 entries, both callbacks get index 2 and MsgCount
                // becomes 5.
                if (MsgCount != receiveList.Count)
                {
                    int msgIndex = MsgCount;
                    MsgCount = receiveList.Count;
                    if (chatMsgMgr != null)
                    {
                        chatMsgMgr.SocketCallBack(msgIndex,receiveList);
                    }
                    if (luaCallBack != null)
                    {
                        luaCallBack.call(msgIndex,receiveList);
                    }
                }
            }
            // Flushes queued text that no threaded send picked up; if sending throws, the queue is
            // dropped.
            if (waitSendMsg.Length > 0 && m_Socket != null)
            {
                try
                {
                    byte[] bytes;
                    lock (waitSendLock)
                    {
                        bytes = System.Text.Encoding.UTF8.GetBytes(waitSendMsg);
                        waitSendMsg = string.Empty;
                    }
                    m_Socket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, null, m_Socket);
                }
                catch (System.Exception)
                {
                    waitSendMsg = string.Empty;
                }
            }
        }

        public void CleanMsgList()
        {
            lock (receiveList)
            {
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
            // Without a connection the message is discarded: the owners are told of the drop and
            // the method returns. m_Socket must already exist here.
            if (!m_Socket.Connected)
            {
                Debug.Log("与HWChat聊天服务器断开连接");
                if (chatMsgMgr != null)
                {
                    chatMsgMgr.DisConnect();
                }
                if (disconnectCallBack != null)
                {
                    disconnectCallBack.call();
                }
                return;
            }

            try
            {
                sendInterval = System.DateTime.Now;
                // Only text containing this exact prefix is queued for the next flush. Everything
                // else, the heartbeat included, is sent at once on its own background thread.
                if (msg.Contains("{\"type\":4,"))
                {
                    lock (waitSendLock)
                    {
                        waitSendMsg += msg;
                    }
                }
                else
                {
                    Thread t = new Thread(new ParameterizedThreadStart(SendThread));
                    t.IsBackground = true;
                    t.Start(msg);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        /// <summary>
        /// 处理获取到的数据
        /// </summary>
        /// <param name="recvCount"></param>
        public void DoReceiveBuffer(int recvCount)
        {
            // The decoder joins a multi-byte UTF-8 character split between reads; the text is
            // kept as sent, whitespace included.
            char[] chars = new char[decoder.GetCharCount(readBuff, 0, recvCount)];
            decoder.GetChars(readBuff, 0, recvCount, chars, 0);
            string tempString = new string(chars);
            receiveBuffer += tempString;
            parseBuffer();
        }

        private void parseBuffer()
        {
            // Takes one message per semicolon and recurses on the rest. A trailing piece without a
            // semicolon stays in receiveBuffer for the next read: "a;b;c" adds "a" and "b" and
            // keeps "c".
            int semicolonIndex = receiveBuffer.IndexOf(';');
            if (semicolonIndex != -1)
            {
                string oneMessage = receiveBuffer.Substring(0, semicolonIndex);
                receiveBuffer = receiveBuffer.Substring(semicolonIndex + 1);
                // receiveList is read by Update on the main thread, hence the lock.
                lock (receiveList)
                {
                    receiveList.Add(oneMessage);
                }
                parseBuffer();
            }
        }

        /// <summary>
        /// 收到消息的回调方法
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallBack(System.IAsyncResult ar)
        {
            // The socket this read was started on; LinkServer may have put a new one in m_Socket.
            Socket socket = (Socket)ar.AsyncState;
            try
            {
                //EndReceive一定要调用
                //返回的就是接收到的字节数
                //如果返回0，代表服务端主动断开连接了
                int count = socket.EndReceive(ar);
                // Zero bytes means the peer closed. The socket is closed, no new read starts, and
                // Update's periodic check is left to notice the drop.
                if (count <= 0)
                {
                    socket.Close();
                    isReceive = true;
                }
                else
                {
                    // DoReceiveBuffer finishes before the next read starts, since both use
                    // readBuff. Each read fills at most its first 1024 bytes.
                    DoReceiveBuffer(count);
                    isReceive = true;
                    //继续接收服务端发来的消息 递归
                    socket.BeginReceive(readBuff, 0, 1024, SocketFlags.None, ReceiveCallBack, socket);
                }

            }
            catch (System.Exception ex)
            {
                // Also reached when Close or LinkServer closed the socket under the read: a closed
                // socket has no end point, so the log names the error, and nothing is rethrown on
                // this socket thread.
                receiveString = ex.Message + "聊天服务器断开连接";
                UnityEngine.Debug.Log(receiveString);
                socket.Close();
                isReceive = true;
            }
        }

        /// <summary>
        /// 连接到服务器
        /// </summary>
        public void LinkServer()
        {
            // Closing the old socket makes its pending read fail in ReceiveCallBack, which closes
            // only that socket.
            if (m_Socket != null)
            {
                m_Socket.Close();
                m_Socket = null;
            }
            // Discards everything from the previous connection, including queued sends and a
            // partial message. The decoder is reset so half a character from the old stream cannot
            // join the new one.
            waitSendMsg = string.Empty;
            receiveBuffer = string.Empty;
            decoder.Reset();
            CleanMsgList();
            m_Socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            // Connect blocks and throws on failure, before the read, checkDisconnect and checkTime
            // below are set.
            m_Socket.Connect(IP, PORT);

            m_Socket.BeginReceive(readBuff, 0, 1024, SocketFlags.None, ReceiveCallBack, m_Socket);

            checkDisconnect = true;
            checkTime = System.DateTime.Now;
        }
    }
}
