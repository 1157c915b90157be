// Stand-in for the console's Lua back end: LuaInterface.Lua (the interpreter) and KopiLua.Lua (its error type and
// status codes), handing on to the NLua package. The engine's types are reached in Lua as luanet.UnityEngine.<Name>.
using NLua.Exceptions;

namespace LuaInterface
{
	public class Lua
	{
		NLua.Lua m_L = new NLua.Lua();

		public Lua()
		{
			m_L.DoString("luanet.load_assembly('UnityEngine')\n" +
				"luanet.UnityEngine = setmetatable({}, {__index = function(t, k)\n" +
				"  local v = luanet.import_type('UnityEngine.' .. k)\n" +
				"  rawset(t, k, v)\n" +
				"  return v\n" +
				"end})");
		}

		// Runs a chunk and returns what it returns; a failure throws KopiLua.Lua.LuaException with the status of
		// the step that failed (compiling: LUA_ERRSYNTAX, running: LUA_ERRRUN).
		public object[] DoString(string chunk)
		{
			NLua.LuaFunction f;
			try { f = m_L.LoadString(chunk, "chunk"); }
			catch (LuaException e) { throw new KopiLua.Lua.LuaException(KopiLua.Lua.LUA_ERRSYNTAX, e.Message); }
			try { return f.Call(); }
			catch (LuaException e) { throw new KopiLua.Lua.LuaException(KopiLua.Lua.LUA_ERRRUN, e.Message); }
			finally { f.Dispose(); }
		}

		public string GetString(string name)
		{
			return m_L.GetString(name);
		}
	}
}

namespace KopiLua
{
	public class Lua
	{
		public const int LUA_ERRRUN = (int)KeraLua.LuaStatus.ErrRun;
		public const int LUA_ERRSYNTAX = (int)KeraLua.LuaStatus.ErrSyntax;
		public const int LUA_ERRMEM = (int)KeraLua.LuaStatus.ErrMem;
		public const int LUA_ERRERR = (int)KeraLua.LuaStatus.ErrErr;

		// The state of the failed call.
		public class CallState
		{
			public int status;
		}

		public class LuaException : System.Exception
		{
			public CallState c;

			public LuaException(int status, string message) : base(message)
			{
				c = new CallState { status = status };
			}
		}
	}
}
