/*
 * Exposes a TeltaBex.GameClientMgr component to Lua using the same SLua pattern: receiver from
 * slot 1, arguments from later slots, then the flag and any results. Lua can set the server
 * address through setIP or the static IP and PORT fields, then call LinkServer, Connected and
 * Close. It can send strings with SendMsg and read and clear received strings with GetMsgList and
 * CleanMsgList. MsgCount and the two LuaFunction properties are per-instance state that Lua can
 * both read and replace. reg registers these members with MonoBehaviour as the parent type and no
 * constructor.
 */
using System;
using System.Collections.Generic;
using SLua;
/// <summary>
/// SLua binding for TeltaBex.GameClientMgr; it follows the same protocol of a leading success flag
/// plus results, with exceptions reported through error().
/// </summary>
[UnityEngine.Scripting.Preserve]
public class Lua_TeltaBex_GameClientMgr : LuaObject {

	/// <summary>
	/// Instance constructor does nothing; all wrappers are static.
	/// </summary>
	public Lua_TeltaBex_GameClientMgr()
	{
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int setIP(IntPtr l) {
		try {
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			System.String a1;
			// The address string comes from slot 2 and the port integer from slot 3. A type
			// mismatch in either throws before setIP runs, so neither value is applied.
			checkType(l,2,out a1);
			System.Int32 a2;
			checkType(l,3,out a2);
			self.setIP(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int Connected(IntPtr l) {
		try {
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			System.Boolean ret=self.Connected();
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int Close(IntPtr l) {
		try {
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			self.Close();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int CleanMsgList(IntPtr l) {
		try {
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			self.CleanMsgList();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int GetMsgList(IntPtr l) {
		try {
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			// The list returned by GetMsgList is pushed unchanged as the second value.
			System.Collections.Generic.List<System.String> ret=self.GetMsgList();
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int SendMsg(IntPtr l) {
		try {
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			System.String a1;
			// Slot 2 must be a string. It is passed through unmodified, and the send returns
			// nothing but the flag.
			checkType(l,2,out a1);
			self.SendMsg(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int DoReceiveBuffer(IntPtr l) {
		try {
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			System.Int32 a1;
			// The integer in slot 2 goes straight to DoReceiveBuffer with no range check in this
			// wrapper.
			checkType(l,2,out a1);
			self.DoReceiveBuffer(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int LinkServer(IntPtr l) {
		try {
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			self.LinkServer();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_IP(IntPtr l) {
		try {
			// IP and PORT are static on GameClientMgr, so these accessors need no receiver. They
			// are distinct from ClientSocket's own IP and Port fields.
			pushValue(l,true);
			pushValue(l,TeltaBex.GameClientMgr.IP);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_IP(IntPtr l) {
		try {
			System.String v;
			checkType(l,2,out v);
			TeltaBex.GameClientMgr.IP=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_PORT(IntPtr l) {
		try {
			pushValue(l,true);
			pushValue(l,TeltaBex.GameClientMgr.PORT);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_PORT(IntPtr l) {
		try {
			System.Int32 v;
			checkType(l,2,out v);
			TeltaBex.GameClientMgr.PORT=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_MsgCount(IntPtr l) {
		try {
			// MsgCount is per-instance and is writable from Lua as well as readable.
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.MsgCount);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_MsgCount(IntPtr l) {
		try {
			// Any integer is accepted; nothing here checks it against the messages actually
			// stored.
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			System.Int32 v;
			checkType(l,2,out v);
			self.MsgCount=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_luaCallBack(IntPtr l) {
		try {
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.luaCallBack);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_luaCallBack(IntPtr l) {
		try {
			// Stores the Lua function from slot 2 on the component. A non-function value throws
			// and leaves the previous callback in place.
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			LuaFunction v;
			checkType(l,2,out v);
			self.luaCallBack=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_disconnectCallBack(IntPtr l) {
		try {
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.disconnectCallBack);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_disconnectCallBack(IntPtr l) {
		try {
			// Follows the same rule as luaCallBack: the stored function is replaced only when slot
			// 2 holds a function.
			TeltaBex.GameClientMgr self=(TeltaBex.GameClientMgr)checkSelf(l);
			LuaFunction v;
			checkType(l,2,out v);
			self.disconnectCallBack=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[UnityEngine.Scripting.Preserve]
	static public void reg(IntPtr l) {
		getTypeTable(l,"TeltaBex.GameClientMgr");
		addMember(l,setIP);
		addMember(l,Connected);
		addMember(l,Close);
		addMember(l,CleanMsgList);
		addMember(l,GetMsgList);
		addMember(l,SendMsg);
		addMember(l,DoReceiveBuffer);
		addMember(l,LinkServer);
		// The final flag is false for the static IP and PORT and true for the three per-instance
		// members.
		addMember(l,"IP",get_IP,set_IP,false);
		addMember(l,"PORT",get_PORT,set_PORT,false);
		addMember(l,"MsgCount",get_MsgCount,set_MsgCount,true);
		addMember(l,"luaCallBack",get_luaCallBack,set_luaCallBack,true);
		addMember(l,"disconnectCallBack",get_disconnectCallBack,set_disconnectCallBack,true);
		// No constructor is passed, so Lua cannot create a GameClientMgr from the type table.
		// Naming MonoBehaviour as the parent lets Lua reach inherited members through that type's
		// binding.
		createTypeMetatable(l,null, typeof(TeltaBex.GameClientMgr),typeof(UnityEngine.MonoBehaviour));
	}
}
