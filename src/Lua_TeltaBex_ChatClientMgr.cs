using System;
using SLua;
using UnityEngine.Scripting;

[Preserve]
public class Lua_TeltaBex_ChatClientMgr : LuaObject
{
	static private LuaCSFunction s_Connected;
	static private LuaCSFunction s_Close;
	static private LuaCSFunction s_CleanMsgList;
	static private LuaCSFunction s_GetMsgList;
	static private LuaCSFunction s_SendMsg;
	static private LuaCSFunction s_LinkServer;
	static private LuaCSFunction s_get_IP;
	static private LuaCSFunction s_set_IP;
	static private LuaCSFunction s_get_PORT;
	static private LuaCSFunction s_set_PORT;
	static private LuaCSFunction s_get_MsgCount;
	static private LuaCSFunction s_set_MsgCount;
	static private LuaCSFunction s_get_luaCallBack;
	static private LuaCSFunction s_set_luaCallBack;
	static private LuaCSFunction s_get_disconnectCallBack;
	static private LuaCSFunction s_set_disconnectCallBack;

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Connected(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:Connected");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			bool ret = self.Connected();
			pushValue(l, true);
			pushValue(l, ret);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 2;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Close(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:Close");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			self.Close();
			pushValue(l, true);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 1;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int CleanMsgList(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:CleanMsgList");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			self.CleanMsgList();
			pushValue(l, true);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 1;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GetMsgList(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:GetMsgList");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			System.Collections.Generic.List<System.String> ret = self.GetMsgList();
			pushValue(l, true);
			pushValue(l, ret);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 2;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SendMsg(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:SendMsg");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			System.String a1;
			checkType(l, 2, out a1);
			self.SendMsg(a1);
			pushValue(l, true);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 1;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int LinkServer(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:LinkServer");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			self.LinkServer();
			pushValue(l, true);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 1;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_IP(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:get_IP");
#endif
			pushValue(l, true);
			pushValue(l, TeltaBex.ChatClientMgr.IP);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 2;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_IP(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:set_IP");
#endif
			System.String v;
			checkType(l,2,out v);
			TeltaBex.ChatClientMgr.IP=v;
			pushValue(l, true);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 1;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_PORT(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:get_PORT");
#endif
			pushValue(l, true);
			pushValue(l, TeltaBex.ChatClientMgr.PORT);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 2;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_PORT(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:set_PORT");
#endif
			System.Int32 v;
			checkType(l,2,out v);
			TeltaBex.ChatClientMgr.PORT=v;
			pushValue(l, true);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 1;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_MsgCount(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:get_MsgCount");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			pushValue(l, true);
			pushValue(l, self.MsgCount);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 2;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_MsgCount(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:set_MsgCount");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			int v;
			checkType(l,2,out v);
			self.MsgCount=v;
			pushValue(l, true);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 1;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_luaCallBack(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:get_luaCallBack");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			pushValue(l, true);
			pushValue(l, self.luaCallBack);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 2;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_luaCallBack(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:set_luaCallBack");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			LuaFunction v;
			checkType(l,2,out v);
			self.luaCallBack=v;
			pushValue(l, true);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 1;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_disconnectCallBack(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:get_disconnectCallBack");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			pushValue(l, true);
			pushValue(l, self.disconnectCallBack);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 2;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_disconnectCallBack(IntPtr l)
	{
		try
		{
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.BeginSample("SLua method:set_disconnectCallBack");
#endif
			TeltaBex.ChatClientMgr self = (TeltaBex.ChatClientMgr)checkSelf(l);
			LuaFunction v;
			checkType(l,2,out v);
			self.disconnectCallBack=v;
			pushValue(l, true);
#if SLUA_CHECK_REFLECTION
			UnityEngine.Profiling.Profiler.EndSample();
#endif
			return 1;
		}
		catch(Exception e)
		{
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l)
	{
		getTypeTable(l,"TeltaBex.ChatClientMgr");
		addMember(l,Connected);
		addMember(l,Close);
		addMember(l,CleanMsgList);
		addMember(l,GetMsgList);
		addMember(l,SendMsg);
		addMember(l,LinkServer);
		addMember(l,"IP",get_IP,set_IP,false);
		addMember(l,"PORT",get_PORT,set_PORT,false);
		addMember(l,"MsgCount",get_MsgCount,set_MsgCount,true);
		addMember(l,"luaCallBack",get_luaCallBack,set_luaCallBack,true);
		addMember(l,"disconnectCallBack",get_disconnectCallBack,set_disconnectCallBack,true);
		createTypeMetatable(l,null, typeof(TeltaBex.ChatClientMgr),typeof(UnityEngine.MonoBehaviour));
	}

}
