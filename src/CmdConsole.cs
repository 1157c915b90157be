/*
 * Runs an in-game script console. Update opens it when every key in m_ShortcutKeys is held. OnGUI
 * draws the edit box, the Execute and Close buttons and the last result, and sends the edit text
 * to Run on Ctrl+Return or Execute. Start prepares either a Mono C# evaluator or a Lua interpreter
 * according to m_UseCSharp, and Run uses the same flag to choose its backend. Run numbers each
 * command, stores its outcome text in m_result and appends the command to a history ring that
 * Alt+Up/Down walks through.
 */
using System;
using System.Reflection;
using System.Text;
using UnityEngine;
using Mono.CSharp;
using LuaInterface;
using OBDEZA;

// 命令行控制台
public class CmdConsole : Singleton<CmdConsole> 
{
	// 初始化命令行
	private const string	LUA_INIT_CMD = "UnityEngine = luanet.UnityEngine\r\nsetmetatable(_G, {__index=UnityEngine})\r\nPrint = Debug.Log";
	
	public uint	m_HistoryLength				= 20;		// 历史几率保存的命令长度
	public bool	m_UseCSharp					= false;	// 使用CSharp脚本，否则使用Lua脚本
	public bool	m_IsConsoleOpen				= false;	// 开关控制台
	
	public KeyCode[]	m_ShortcutKeys		= {KeyCode.BackQuote};	// 打开控制台的组合键
	
	private Lua			m_L					= null;		// Lua解释器
	
	private int	m_cmdId						= 0;		// 命令的ID

	/// <summary>
	/// Commands in the order they ran; the buffer is sized from m_HistoryLength only in Start, so
	/// later changes to that field do not resize it.
	/// </summary>
	private RoundBuffer<string>	m_History	= null;		// 历史命令1
	/// <summary>
	/// Index of the entry Alt+Up/Down loads; Run resets it to the newest entry after each command.
	/// </summary>
	private int	m_HistoryIdx				= 0;		// 历史命令2

	private string	m_editstr				= string.Empty;
	private string	m_result				= string.Empty;
	
	[HideInInspector]
	public bool	m_CmdExecuted				= false;

	
	void Start()
	{
		m_History = new RoundBuffer<string>((int)m_HistoryLength);
		
		m_UseCSharp = false;
		
		if(m_UseCSharp)
		{
			Evaluator.Init(new string[] { "-warnaserror-" } );
			
			foreach(Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if(asm.FullName.Contains("Cecil")||asm.FullName.Contains("UnityEditor"))continue;
				Evaluator.ReferenceAssembly(asm);
			}
			
			Evaluator.Run("using UnityEngine;\n" +
						  "using System;\n" +
						  "using System.Collections.Generic;\n" +
						  "using System.Text;\n"	+
						  "using System.IO;\n" +
						  "using System.Collections;\n");
			
			Evaluator.Run("using MH;\n");
			Evaluator.Run("GameObject selected = null;");
		}
		else
		{
			m_L = new Lua();
			m_L.DoString(LUA_INIT_CMD);
		}
	}
	
	void Update()
	{
		if(m_IsConsoleOpen)
			return;
	
		bool shortcutPressed = true;
		// Every listed key must be held at once; an empty array leaves shortcutPressed true and
		// opens the console on the first Update.
		foreach(KeyCode k in m_ShortcutKeys)
		{
			if(!Input.GetKey(k)) 
			{
				shortcutPressed = false;
				break;
			}
		}
		
		if(shortcutPressed)
		{
			m_IsConsoleOpen = true;
		}
	}
	
	void OnGUI()
	{	
		if(!m_IsConsoleOpen)
			return;

		GUI.SetNextControlName("script");
		m_editstr = GUI.TextArea(new Rect(10, 10, 400, 100), m_editstr);

		Event current = Event.current;
		// Ctrl+Return runs the text only while the named text area has focus; returning skips the
		// buttons and result box for this GUI pass.
		if(current.type == EventType.KeyDown && current.control && current.keyCode == KeyCode.Return && GUI.GetNameOfFocusedControl() == "script")
		{
			_ExecuteScript();
			return;
		}
		else if(current.type == EventType.KeyDown && current.alt)
		{
			if(current.keyCode == KeyCode.UpArrow || current.keyCode == KeyCode.DownArrow)
			{
				if(GUI.GetNameOfFocusedControl() == "script")
				{
					if(m_editstr.Length != 0)
					{
						int diff = current.keyCode == KeyCode.UpArrow ? -1 : 1;
						// Up steps back and Down steps forward, clamped to the stored range: with
						// 3 entries at index 2, Up gives 1, and two more presses stay at 0. With
						// an empty edit box the index is kept and the current entry is only
						// reloaded.
						m_HistoryIdx = Mathf.Clamp(m_HistoryIdx + diff, 0, m_History.Count - 1);
					}
					_ShowHistory(m_HistoryIdx);
				}
			}
		}

		if(GUI.Button(new Rect(420, 10, 100, 40), "Execute"))
		{
			_ExecuteScript();
		}

		if(GUI.Button(new Rect(420, 60, 100, 40), "Close"))
		{
			m_IsConsoleOpen = false;
		}
		
		if(m_result.Length > 0)
		{
			GUI.TextArea(new Rect(10, 120, 400, 50), string.Format("{0}: {1}", m_cmdId, m_result));
		}
	}	
	
	public bool	Run(string original)
	{
		bool bSuccess = false;
		string errorInfo = string.Empty;
		// Counter shown beside the result so successive outputs can be told apart.
		m_cmdId++;

		if(m_UseCSharp)
		{
			// The appended assignment runs only after the user's code, so m_CmdExecuted shows
			// whether execution reached the end of the snippet.
			string some_code = string.Format("{0}\nCmdConsole.Instance.{1} = true;\n", 
																	original, 
																	"m_CmdExecuted");
	
			try
			{		
				object result;
				bool result_set;
			
				var ret = Evaluator.Evaluate(some_code, out result, out result_set);		
				// A non-null return means the evaluator is still waiting for more input, such as
				// an unclosed block.
				if (ret != null) 
				{
					m_result = string.Format("NotFinished: {0}", ret);
				}
				else if (result_set) 
				{
					m_result = string.Format("Result: {0}", result);
				}
				else
				{
					m_result = m_CmdExecuted ? "OK" : "Error";
				}
				
				// The edit text is kept unless the snippet finished, so partial or failing input
				// can still be edited.
				if(m_CmdExecuted)
					m_editstr = string.Empty;
				m_CmdExecuted = false;
				
				bSuccess = true;
			}
			catch(Exception e)
			{
				m_result = string.Format("Exception: {0}", e.Message);
				Dbg.LogWarn(e.Message + "\n\n" + e.StackTrace);	
				
				bSuccess = false;
			}
		}
		else
		{
			try
			{
				object[] ret = m_L.DoString(original);
				
				if(ret != null && ret.Length > 0)
				{
					StringBuilder sb = new StringBuilder();	
					// Multiple return values are joined with no separator, and nulls show as nil:
					// returning 1, nil yields "1nil".
					foreach(object obj in ret)
						sb.Append(obj ?? "nil");
					m_result = sb.ToString();
				}
				else
				{
					m_result = "Nothing";
				}
				
			}
			catch(KopiLua.Lua.LuaException e)
			{
				
				if(e.c.status == KopiLua.Lua.LUA_ERRSYNTAX) 
				{
					errorInfo += "Syntax error.\n\n";
				} 
				else if(e.c.status == KopiLua.Lua.LUA_ERRRUN) 
				{
					errorInfo += "LUA_ERRRUN\n\n";
				} 
				else if(e.c.status == KopiLua.Lua.LUA_ERRMEM) 
				{
					errorInfo += "LUA_ERRMEM\n\n";
				} 
				else if(e.c.status == KopiLua.Lua.LUA_ERRERR) 
				{
					errorInfo += "Error in error handling.\n\n";
				}
				
				errorInfo += e.Message + "\n";
				// The traceback is stored in a Lua global err and read back, so the Lua stack is
				// added to the message.
				m_L.DoString("err = debug.traceback()");
				errorInfo += m_L.GetString("err") + "\n";
				
				Dbg.LogWarn(errorInfo);
				m_result = errorInfo;
				
				bSuccess = false;
			}
			catch(Exception e)
			{
				m_result = e.Message;
				Dbg.LogWarn(e.StackTrace);
				bSuccess = false;
			}
			
			// The Lua path clears the edit box whether or not the chunk succeeded.
			m_editstr = string.Empty;
		}
		
		// Every command is pushed, whether it failed or not, and the history cursor moves to that
		// newest entry.
		m_History.PushBack(original);
		m_HistoryIdx = m_History.Count - 1;
		
		return bSuccess;
	}
	
	private void _ShowHistory(int idx)
	{
		if(m_History.Count > 0)
		{
			m_editstr = m_History.Get(idx);
		}
	}

	private void _ExecuteScript()
	{	
		Run(m_editstr);
	}
}
