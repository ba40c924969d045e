// Stand-in for SLua (the Lua bridge), written from its callers: the managed Lua state that the
// bindings' handle l names, with no Lua VM. It keeps each type table that a binding's reg fills
// (getTypeTable, addMember, createTypeMetatable) and lets the host call a registered member by name
// with self and arguments, reading back what the member pushed.
using System;
using System.Collections.Generic;
using System.Threading;

namespace SLua
{
    /// <summary>
    /// A Lua state: a handle L for the bindings, a value stack per call and the registered type
    /// tables. The host uses it as Lua would:
    /// <code>
    /// LuaState s = LuaState.main;
    /// Lua_TeltaBex_ClientSocket.reg(s.L);
    /// object sock = s.New("TeltaBex.ClientSocket")[1];
    /// object[] r = s.Call("TeltaBex.ClientSocket", "IsConnected", sock);   // { true, false }
    /// </code>
    /// Every result array is what the member pushed: true and its results, or false and the
    /// error message. Calls may come from several threads and may nest (a LuaFunction that calls
    /// back into the state): each call has its own stack.
    /// </summary>
    public class LuaState : IDisposable
    {
        private class Property
        {
            public LuaCSFunction get;
            public LuaCSFunction set;
            public bool instance;
        }

        private class TypeTable
        {
            public string name;
            public Type type;
            public Type parent;
            public LuaCSFunction constructor;
            public readonly Dictionary<string, LuaCSFunction> functions = new Dictionary<string, LuaCSFunction>();
            public readonly Dictionary<string, Property> properties = new Dictionary<string, Property>();
        }

        private static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();
        private static long lastHandle;
        private static LuaState mainState;

        private readonly Dictionary<string, TypeTable> types = new Dictionary<string, TypeTable>();
        private TypeTable registering;
        private readonly ThreadLocal<List<object>> stack = new ThreadLocal<List<object>>(() => new List<object>());

        /// <summary>The handle that the bindings get as l.</summary>
        public IntPtr L { get; private set; }

        public LuaState()
        {
            lock (states)
            {
                L = new IntPtr(++lastHandle);
                states[L] = this;
            }
        }

        /// <summary>The main state, made on first use (and again after it is disposed).</summary>
        public static LuaState main
        {
            get
            {
                lock (states)
                {
                    if (mainState == null) mainState = new LuaState();
                    return mainState;
                }
            }
        }

        /// <summary>The state that the handle l names.</summary>
        public static LuaState get(IntPtr l)
        {
            lock (states)
            {
                LuaState state;
                if (!states.TryGetValue(l, out state)) throw new ArgumentException("no LuaState for handle " + l);
                return state;
            }
        }

        /// <summary>Calls the function memberName of typeName. args are the stack positions 1..n:
        /// args[0] is self for an instance member.</summary>
        public object[] Call(string typeName, string memberName, params object[] args)
        {
            LuaCSFunction f = null;
            for (TypeTable t = Table(typeName); t != null && f == null; t = Parent(t))
            {
                t.functions.TryGetValue(memberName, out f);
            }
            if (f == null) throw new MissingMemberException(typeName, memberName);
            return Invoke(f, args ?? new object[0]);
        }

        /// <summary>Runs the constructor given to createTypeMetatable: position 1 is the class
        /// (its Type), args follow. Returns { true, the new object } or { false, message }.</summary>
        public object[] New(string typeName, params object[] args)
        {
            TypeTable t = Table(typeName);
            if (t.constructor == null) throw new MissingMethodException(typeName + " has no constructor for Lua");
            List<object> values = new List<object>();
            values.Add(t.type);
            values.AddRange(args ?? new object[0]);
            return Invoke(t.constructor, values.ToArray());
        }

        /// <summary>Reads the property name: { true, value } or { false, message }. self is null for a static one.</summary>
        public object[] Get(string typeName, string name, object self = null)
        {
            Property p = FindProperty(typeName, name);
            if (p.get == null) throw new MissingMethodException(typeName + "." + name + " cannot be read");
            return Invoke(p.get, new object[] { self });
        }

        /// <summary>Writes the property name (position 1 self, null for a static one; position 2 value):
        /// { true } or { false, message }.</summary>
        public object[] Set(string typeName, string name, object self, object value)
        {
            Property p = FindProperty(typeName, name);
            if (p.set == null) throw new MissingMethodException(typeName + "." + name + " cannot be written");
            return Invoke(p.set, new object[] { self, value });
        }

        /// <summary>The names registered for typeName (functions and properties, not inherited ones).</summary>
        public string[] Members(string typeName)
        {
            TypeTable t = Table(typeName);
            List<string> names = new List<string>(t.functions.Keys);
            names.AddRange(t.properties.Keys);
            return names.ToArray();
        }

        /// <summary>True when the property was registered as an instance one, false for a static one.</summary>
        public bool IsInstanceProperty(string typeName, string name)
        {
            return FindProperty(typeName, name).instance;
        }

        public void Dispose()
        {
            lock (states)
            {
                states.Remove(L);
                if (mainState == this) mainState = null;
            }
        }

        // ---- the bindings' side (LuaObject) ----

        /// <summary>The value at stack position p (1-based); nil (null) past the top.</summary>
        internal object At(int p)
        {
            List<object> s = stack.Value;
            return p >= 1 && p <= s.Count ? s[p - 1] : null;
        }

        internal void Push(object o)
        {
            stack.Value.Add(o);
        }

        internal void BeginType(string name)
        {
            registering = new TypeTable();
            registering.name = name;
        }

        internal void AddFunction(string name, LuaCSFunction f)
        {
            Registering().functions[name] = f;
        }

        internal void AddProperty(string name, LuaCSFunction get, LuaCSFunction set, bool instance)
        {
            Property p = new Property();
            p.get = get;
            p.set = set;
            p.instance = instance;
            Registering().properties[name] = p;
        }

        internal void EndType(LuaCSFunction con, Type self, Type parent)
        {
            TypeTable t = Registering();
            t.constructor = con;
            t.type = self;
            t.parent = parent;
            lock (types)
            {
                types[t.name] = t;
            }
            registering = null;
        }

        // ---- helpers ----

        private object[] Invoke(LuaCSFunction f, object[] args)
        {
            List<object> saved = stack.Value;
            List<object> frame = new List<object>(args);
            stack.Value = frame;
            try
            {
                int n = f(L);
                if (n < 0 || n > frame.Count) throw new InvalidOperationException("function returned " + n + " with " + frame.Count + " values on the stack");
                return frame.GetRange(frame.Count - n, n).ToArray();
            }
            finally
            {
                stack.Value = saved;
            }
        }

        private TypeTable Registering()
        {
            if (registering == null) throw new InvalidOperationException("getTypeTable was not called");
            return registering;
        }

        private TypeTable Table(string typeName)
        {
            lock (types)
            {
                TypeTable t;
                if (!types.TryGetValue(typeName, out t)) throw new ArgumentException("type " + typeName + " is not registered");
                return t;
            }
        }

        /// <summary>The registered table of t's parent type, or null.</summary>
        private TypeTable Parent(TypeTable t)
        {
            if (t.parent == null) return null;
            lock (types)
            {
                foreach (TypeTable other in types.Values)
                {
                    if (other.type == t.parent) return other;
                }
            }
            return null;
        }

        private Property FindProperty(string typeName, string name)
        {
            Property p = null;
            for (TypeTable t = Table(typeName); t != null && p == null; t = Parent(t))
            {
                t.properties.TryGetValue(name, out p);
            }
            if (p == null) throw new MissingMemberException(typeName, name);
            return p;
        }
    }
}
