using System;
using System.Net;
using System.Net.Sockets;
using SLua;

namespace TeltaBex
{
    /// <summary>
    /// A TCP socket for Lua, made with new from the script side. Connect resolves IP through
    /// GetIpType and connects asynchronously; the three Lua functions given to SetSocketCall report
    /// the connection (no argument), each received chunk (its bytes, as read) and the loss of the
    /// connection or a failed connect (no argument). They run on the socket's thread, as the data
    /// arrives; Dispose closes the socket without reporting.
    /// </summary>
    [CustomLuaClass]
    public class ClientSocket : IDisposable
    {
        public static string IP = "127.0.0.1";
        public static int Port = 1234;

        /// <summary>Connect over IPv6 when the server's address has one (IPv6-only networks).</summary>
        public bool NeedIPV6;

        private Socket m_Socket;
        private byte[] readBuff = new byte[4096];
        private readonly object socketLock = new object();

        private LuaFunction connectCall;
        private LuaFunction receiveCall;
        private LuaFunction disconnectCall;

        public void SetSocketCall(LuaFunction connect, LuaFunction receive, LuaFunction disconnect)
        {
            connectCall = connect;
            receiveCall = receive;
            disconnectCall = disconnect;
        }

        public bool HasCSocket()
        {
            return m_Socket != null;
        }

        public bool IsConnected()
        {
            Socket socket = m_Socket;
            if (socket == null)
            {
                return false;
            }
            return socket.Connected;
        }

        /// <summary>
        /// Closes the socket that is open (without reporting it) and starts connecting to IP:Port;
        /// ConnectCallback reports the outcome.
        /// </summary>
        public void Connect()
        {
            string newIp;
            AddressFamily family;
            GetIpType(IP, Port.ToString(), out newIp, out family);
            Socket socket = new Socket(family, SocketType.Stream, ProtocolType.Tcp);
            lock (socketLock)
            {
                CloseSocket();
                m_Socket = socket;
            }
            try
            {
                socket.BeginConnect(IPAddress.Parse(newIp), Port, ConnectCallback, socket);
            }
            catch (Exception e)
            {
                disconnect(socket, "连接服务器失败: " + newIp + ":" + Port + " " + e.Message);
            }
        }

        /// <summary>Ends the connect that Connect began (ar.AsyncState is its socket).</summary>
        public void ConnectCallback(IAsyncResult ar)
        {
            if (ar == null)
            {
                throw new ArgumentNullException("ar");
            }
            Socket socket = (Socket)ar.AsyncState;
            try
            {
                socket.EndConnect(ar);
            }
            catch (Exception e)
            {
                disconnect(socket, "连接服务器失败: " + e.Message);
                return;
            }
            if (socket != m_Socket)
            {
                // Disposed or connected again meanwhile: this connection is no longer wanted.
                socket.Close();
                return;
            }
            UnityEngine.Debug.Log("连接服务器成功: " + IP + ":" + Port);
            CallLua(connectCall);
            try
            {
                socket.BeginReceive(readBuff, 0, readBuff.Length, SocketFlags.None, ReceiveCallBack, socket);
            }
            catch (Exception e)
            {
                disconnect(socket, "与服务器断开连接: " + e.Message);
            }
        }

        /// <summary>
        /// The address to connect to for ip: with NeedIPV6 an IPv6 address of the host when it has
        /// one, otherwise its IPv4 address (an IPv4 address stays as it is). port is the service
        /// asked for; the address does not depend on it here.
        /// </summary>
        public void GetIpType(string ip, string port, out string newIp, out AddressFamily family)
        {
            newIp = ip;
            family = AddressFamily.InterNetwork;
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(ip);
                IPAddress chosen = null;
                if (NeedIPV6)
                {
                    chosen = Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetworkV6);
                }
                if (chosen == null)
                {
                    chosen = Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork);
                }
                if (chosen == null && addresses.Length > 0)
                {
                    chosen = addresses[0];
                }
                if (chosen != null)
                {
                    newIp = chosen.ToString();
                    family = chosen.AddressFamily;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("GetIpType error: " + ip + ":" + port + " " + e.Message);
            }
        }

        /// <summary>Closes the socket; the disconnect function is not called for it.</summary>
        public void Dispose()
        {
            lock (socketLock)
            {
                CloseSocket();
            }
        }

        void ReceiveCallBack(IAsyncResult ar)
        {
            Socket socket = (Socket)ar.AsyncState;
            int count;
            try
            {
                count = socket.EndReceive(ar);
            }
            catch (Exception e)
            {
                disconnect(socket, "与服务器断开连接: " + e.Message);
                return;
            }
            // Zero bytes: the server closed the connection.
            if (count <= 0)
            {
                disconnect(socket, "服务器关闭了连接");
                return;
            }
            byte[] data = new byte[count];
            Array.Copy(readBuff, data, count);
            if (socket != m_Socket)
            {
                return;
            }
            CallLua(receiveCall, data);
            try
            {
                socket.BeginReceive(readBuff, 0, readBuff.Length, SocketFlags.None, ReceiveCallBack, socket);
            }
            catch (Exception e)
            {
                disconnect(socket, "与服务器断开连接: " + e.Message);
            }
        }

        /// <summary>
        /// Closes socket; when it is still this client's socket (not disposed or replaced), the
        /// client has none afterwards, the reason is logged and the disconnect function is called,
        /// once.
        /// </summary>
        private void disconnect(Socket socket, string reason)
        {
            lock (socketLock)
            {
                socket.Close();
                if (socket != m_Socket)
                {
                    return;
                }
                m_Socket = null;
            }
            UnityEngine.Debug.Log(reason);
            CallLua(disconnectCall);
        }

        private void CloseSocket()
        {
            if (m_Socket != null)
            {
                Socket socket = m_Socket;
                m_Socket = null;
                socket.Close();
            }
        }

        /// <summary>A failing Lua function is logged: it must not end the socket's thread.</summary>
        private void CallLua(LuaFunction func, params object[] args)
        {
            if (func == null)
            {
                return;
            }
            try
            {
                func.call(args);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message + "   " + e.StackTrace);
            }
        }
    }
}
