/*
 * Exposes TeltaBex.ClientSocket to Lua through SLua. Each static wrapper takes the Lua state
 * pointer and gets the target object with checkSelf. It reads any arguments with checkType from
 * stack slot 2 upward, calls the matching C# member, and returns the count of values it pushed.
 * Any exception thrown along the way becomes a Lua error return through error(). reg builds the
 * type table and metatable that route Lua method calls and property access to these wrappers.
 */
using System;
using SLua;
using System.Net.Sockets;
/// <summary>
/// SLua binding that exposes TeltaBex.ClientSocket to Lua; every wrapper pushes true first, so each
/// return count includes that success flag ahead of any results.
/// </summary>
[UnityEngine.Scripting.Preserve]
public class Lua_TeltaBex_ClientSocket : LuaObject {

	/// <summary>
	/// Instance constructor with no work; every binding member below is static.
	/// </summary>
	public Lua_TeltaBex_ClientSocket()
	{
	}
	/// <summary>
	/// MonoPInvokeCallback lets SLua hand this static method to Lua as a native C function.
	/// Preserve keeps Unity's code stripping from removing a method that is reached only through
	/// registration.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int constructor(IntPtr l) {
		try {
			// Builds the object with its parameterless constructor and reads no Lua arguments. The
			// count 2 covers the flag plus the new object.
			TeltaBex.ClientSocket o=new TeltaBex.ClientSocket();
			pushValue(l,true);
			pushValue(l,o);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int SetSocketCall(IntPtr l) {
		try {
			// Slot 1 holds the receiver, so the three Lua functions come from slots 2, 3 and 4 in
			// the order SetSocketCall takes them. A wrong type at any slot throws before the call,
			// so the object is not touched.
			TeltaBex.ClientSocket self=(TeltaBex.ClientSocket)checkSelf(l);
			LuaFunction a1;
			checkType(l,2,out a1);
			LuaFunction a2;
			checkType(l,3,out a2);
			LuaFunction a3;
			checkType(l,4,out a3);
			self.SetSocketCall(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int HasCSocket(IntPtr l) {
		try {
			TeltaBex.ClientSocket self=(TeltaBex.ClientSocket)checkSelf(l);
			System.Boolean ret=self.HasCSocket();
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
	static public int IsConnected(IntPtr l) {
		try {
			TeltaBex.ClientSocket self=(TeltaBex.ClientSocket)checkSelf(l);
			System.Boolean ret=self.IsConnected();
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
	static public int Connect(IntPtr l) {
		try {
			TeltaBex.ClientSocket self=(TeltaBex.ClientSocket)checkSelf(l);
			// Connect itself returns nothing to Lua beyond the success flag.
			self.Connect();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int Dispose(IntPtr l) {
		try {
			TeltaBex.ClientSocket self=(TeltaBex.ClientSocket)checkSelf(l);
			self.Dispose();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int ConnectCallback(IntPtr l) {
		try {
			TeltaBex.ClientSocket self=(TeltaBex.ClientSocket)checkSelf(l);
			System.IAsyncResult a1;
			// Slot 2 must already hold a C# IAsyncResult object that Lua is carrying; checkType
			// throws on anything else.
			checkType(l,2,out a1);
			self.ConnectCallback(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int GetIpType(IntPtr l) {
		try {
			TeltaBex.ClientSocket self=(TeltaBex.ClientSocket)checkSelf(l);
			System.String a1;
			checkType(l,2,out a1);
			System.String a2;
			checkType(l,3,out a2);
			System.String a3;
			System.Net.Sockets.AddressFamily a4;
			// a3 and a4 are out parameters filled by GetIpType and pushed after the flag, giving
			// three values. a4 is boxed to object so the enum goes through the general pushValue
			// overload.
			self.GetIpType(a1,a2,out a3,out a4);
			pushValue(l,true);
			pushValue(l,a3);
			pushValue(l,(object)a4);
			return 3;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_IP(IntPtr l) {
		try {
			// IP is static, so no receiver is checked; the getter reads the one value shared by
			// every ClientSocket.
			pushValue(l,true);
			pushValue(l,TeltaBex.ClientSocket.IP);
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
			// Reads the new value from slot 2. A non-string there throws before the static field
			// changes.
			checkType(l,2,out v);
			TeltaBex.ClientSocket.IP=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_Port(IntPtr l) {
		try {
			pushValue(l,true);
			pushValue(l,TeltaBex.ClientSocket.Port);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_Port(IntPtr l) {
		try {
			System.Int32 v;
			// A value that checkType cannot read as an integer throws, and Port keeps its old
			// value.
			checkType(l,2,out v);
			TeltaBex.ClientSocket.Port=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_NeedIPV6(IntPtr l) {
		try {
			// Unlike IP and Port, NeedIPV6 belongs to each instance, so a receiver is required
			// here and in the setter.
			TeltaBex.ClientSocket self=(TeltaBex.ClientSocket)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.NeedIPV6);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_NeedIPV6(IntPtr l) {
		try {
			TeltaBex.ClientSocket self=(TeltaBex.ClientSocket)checkSelf(l);
			System.Boolean v;
			checkType(l,2,out v);
			self.NeedIPV6=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[UnityEngine.Scripting.Preserve]
	static public void reg(IntPtr l) {
		// Registration order has no effect on lookup, but the table name must match the C# type
		// name so Lua code can reach it as TeltaBex.ClientSocket.
		getTypeTable(l,"TeltaBex.ClientSocket");
		addMember(l,SetSocketCall);
		addMember(l,HasCSocket);
		addMember(l,IsConnected);
		addMember(l,Connect);
		addMember(l,Dispose);
		addMember(l,ConnectCallback);
		addMember(l,GetIpType);
		// The final argument marks a per-instance property: false for the static IP and Port, true
		// for NeedIPV6.
		addMember(l,"IP",get_IP,set_IP,false);
		addMember(l,"Port",get_Port,set_Port,false);
		addMember(l,"NeedIPV6",get_NeedIPV6,set_NeedIPV6,true);
		// Passing constructor lets Lua create a ClientSocket by calling the TeltaBex.ClientSocket
		// type table.
		createTypeMetatable(l,constructor, typeof(TeltaBex.ClientSocket));
	}
}
