// Stand-in for SLua (the Lua bridge), written from its callers: the Lua_TeltaBex_* bindings and the
// scripts' LuaFunction callbacks. Plain: no Lua VM. The Lua state is the managed LuaState (LuaState.cs).
using System;

namespace SLua
{
    /// <summary>Marks a class that the binding generator exports to Lua.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public class CustomLuaClassAttribute : Attribute
    {
    }

    /// <summary>Keeps a member out of the generated binding.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Constructor | AttributeTargets.Event)]
    public class DoNotToLuaAttribute : Attribute
    {
    }

    /// <summary>Marks a binding function that Lua calls through a native pointer.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    /// <summary>A C# function callable from Lua: reads its arguments from the state l, pushes its
    /// results and returns how many it pushed.</summary>
    public delegate int LuaCSFunction(IntPtr l);

    /// <summary>
    /// A Lua function handed to C#. Without a VM the Lua side is a delegate that the host gives:
    /// call runs it with the arguments and returns its result (null when it returns nothing).
    /// </summary>
    public class LuaFunction
    {
        private readonly Func<object[], object> body;

        public LuaFunction(Func<object[], object> body)
        {
            if (body == null) throw new ArgumentNullException("body");
            this.body = body;
        }

        public LuaFunction(Action<object[]> body)
        {
            if (body == null) throw new ArgumentNullException("body");
            this.body = args => { body(args); return null; };
        }

        public object call(params object[] args)
        {
            return body(args ?? new object[0]);
        }
    }

    /// <summary>
    /// Base of the generated bindings: the helpers they use to read arguments, push results and
    /// register a type's members, over the managed LuaState that the handle l names.
    /// </summary>
    public class LuaObject
    {
        /// <summary>The object at stack position 1 (Lua's self).</summary>
        public static object checkSelf(IntPtr l)
        {
            object o = LuaState.get(l).At(1);
            if (o == null) throw new Exception("arg 1 expect self, but get null");
            return o;
        }

        public static bool checkType(IntPtr l, int p, out string v)
        {
            object o = LuaState.get(l).At(p);
            if (o != null && !(o is string)) throw Expect(p, "string", o);
            v = (string)o;
            return true;
        }

        public static bool checkType(IntPtr l, int p, out int v)
        {
            object o = LuaState.get(l).At(p);
            if (o == null || o is string || o is bool || !(o is IConvertible)) throw Expect(p, "number", o);
            v = Convert.ToInt32(o);
            return true;
        }

        /// <summary>Lua's truth: nil and false are false, every other value is true.</summary>
        public static bool checkType(IntPtr l, int p, out bool v)
        {
            object o = LuaState.get(l).At(p);
            v = o is bool ? (bool)o : o != null;
            return true;
        }

        public static bool checkType(IntPtr l, int p, out LuaFunction v)
        {
            object o = LuaState.get(l).At(p);
            if (o != null && !(o is LuaFunction)) throw Expect(p, "function", o);
            v = (LuaFunction)o;
            return true;
        }

        /// <summary>Any other object (IAsyncResult, ChatMsgMgr, ...): nil or an instance of T.</summary>
        public static bool checkType<T>(IntPtr l, int p, out T v) where T : class
        {
            object o = LuaState.get(l).At(p);
            if (o != null && !(o is T)) throw Expect(p, typeof(T).Name, o);
            v = (T)o;
            return true;
        }

        public static void pushValue(IntPtr l, object o)
        {
            LuaState.get(l).Push(o);
        }

        /// <summary>Pushes false and the error message; the binding returns the 2.</summary>
        public static int error(IntPtr l, Exception e)
        {
            LuaState state = LuaState.get(l);
            state.Push(false);
            state.Push(e.Message);
            return 2;
        }

        /// <summary>Starts the registration of the type table named name (e.g. "TeltaBex.ClientSocket").</summary>
        public static void getTypeTable(IntPtr l, string name)
        {
            LuaState.get(l).BeginType(name);
        }

        /// <summary>A function, under its C# method's name.</summary>
        public static void addMember(IntPtr l, LuaCSFunction func)
        {
            LuaState.get(l).AddFunction(func.Method.Name, func);
        }

        /// <summary>A property with its getter and setter (either may be null); instance is false for a static one.</summary>
        public static void addMember(IntPtr l, string name, LuaCSFunction get, LuaCSFunction set, bool instance)
        {
            LuaState.get(l).AddProperty(name, get, set, instance);
        }

        /// <summary>Ends the registration begun by getTypeTable; con is the constructor (null: Lua cannot new it).</summary>
        public static void createTypeMetatable(IntPtr l, LuaCSFunction con, Type self)
        {
            createTypeMetatable(l, con, self, null);
        }

        public static void createTypeMetatable(IntPtr l, LuaCSFunction con, Type self, Type parent)
        {
            LuaState.get(l).EndType(con, self, parent);
        }

        private static Exception Expect(int p, string what, object got)
        {
            return new ArgumentException(string.Format("arg {0} expect {1}, but get {2}", p, what, got == null ? "nil" : got.GetType().Name));
        }
    }
}
