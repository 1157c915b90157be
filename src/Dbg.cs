/*
 * Wraps Unity's Debug logging. The Log overloads write only in a debug build, while the LogWarn
 * and LogErr overloads write in every build. Each format overload builds its text with
 * string.Format and passes it to the single-message overload of the same level. The Assert
 * overloads call LogErr only when their condition is false.
 */
using System;
using UnityEngine;

// log包装类
public class Dbg
{
	/// <summary>
	/// Nothing is written in a non-debug build.
	/// </summary>
	public static void	Log<T>(T msg)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log(msg);
		}
	}
	
	/// <summary>
	/// The context object is passed to Unity so the log entry can point at it.
	/// </summary>
	public static void	Log<T1, T2>(T1 msg, T2 context) where T2 : UnityEngine.Object
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log(msg, context);
		}
	}	
	
	/// <summary>
	/// Formatting sits inside the debug-build check, so a release build skips the string.Format
	/// work entirely.
	/// </summary>
	public static void	Log<T>(string fmt, T par1)
	{
		if(Debug.isDebugBuild)
		{
			string str = string.Format(fmt, par1);
			Log(str);
		}
	}
	
	public static void	Log<T1, T2>(string fmt, T1 par1, T2 par2)
	{
		if(Debug.isDebugBuild)
		{
			string str = string.Format(fmt, par1, par2);
			Log(str);
		}
	}
	
	public static void	Log<T1, T2, T3>(string fmt, T1 par1, T2 par2, T3 par3)
	{
		if(Debug.isDebugBuild)
		{
			string str = string.Format(fmt, par1, par2, par3);
			Log(str);
		}
	}
	
	public static void	Log<T1, T2, T3, T4>(string fmt, T1 par1, T2 par2, T3 par3, T4 par4)
	{
		if(Debug.isDebugBuild)
		{
			string str = string.Format(fmt, par1, par2, par3, par4);
			Log(str);
		}
	}
	
	public static void	Log<T1, T2, T3, T4, T5>(string fmt, T1 par1, T2 par2, T3 par3, T4 par4, T5 par5)
	{
		if(Debug.isDebugBuild)
		{
			string str = string.Format(fmt, par1, par2, par3, par4, par5);
			Log(str);
		}
	}	
	
	public static void	Log<T1, T2, T3, T4, T5, T6>(string fmt, T1 par1, T2 par2, T3 par3, T4 par4, T5 par5, T6 par6)
	{	
		if(Debug.isDebugBuild)
		{
			string str = string.Format(fmt, par1, par2, par3, par4, par5, par6);
			Log(str);
		}
	}
	
	
	/// <summary>
	/// Warnings are written in every build, unlike Log.
	/// </summary>
	public static void	LogWarn<T>(T msg)
	{
		Debug.LogWarning(msg);
	}
	
	public static void	LogWarn<T1, T2>(T1 msg, T2 context) where T2 : UnityEngine.Object
	{
		Debug.LogWarning(msg, context);
	}	
	
	/// <summary>
	/// Formats first, then calls the single-argument LogWarn with the built string.
	/// </summary>
	public static void	LogWarn<T1>(string fmt, T1 par1)
	{
		string str = string.Format(fmt, par1);
		LogWarn(str);
	}
	
	public static void	LogWarn<T1, T2>(string fmt, T1 par1, T2 par2)
	{
		string str = string.Format(fmt, par1, par2);
		LogWarn(str);
	}

	public static void	LogWarn<T1, T2, T3>(string fmt, T1 par1, T2 par2, T3 par3)
	{
		string str = string.Format(fmt, par1, par2, par3);
		LogWarn(str);
	}
	
	public static void	LogWarn<T1, T2, T3, T4>(string fmt, T1 par1, T2 par2, T3 par3, T4 par4)
	{
		string str = string.Format(fmt, par1, par2, par3, par4);
		LogWarn(str);
	}
	
	/// <summary>
	/// Errors are written in every build.
	/// </summary>
	public static void	LogErr<T>(T msg)
	{
		Debug.LogError(msg);
	}
	
	public static void	LogErr<T1, T2>(T1 msg, T2 context) where T2 : UnityEngine.Object
	{
		Debug.LogError(msg, context);
	}	
	
	/// <summary>
	/// Formats first, then calls the single-argument LogErr with the built string.
	/// </summary>
	public static void	LogErr<T1>(string fmt, T1 par1)
	{
		string str = string.Format(fmt, par1);
		LogErr(str);
	}
	
	public static void	LogErr<T1, T2>(string fmt, T1 par1, T2 par2)
	{
		string str = string.Format(fmt, par1, par2);
		LogErr(str);
	}

	public static void	LogErr<T1, T2, T3>(string fmt, T1 par1, T2 par2, T3 par3)
	{
		string str = string.Format(fmt, par1, par2, par3);
		LogErr(str);
	}
	
	public static void	LogErr<T1, T2, T3, T4>(string fmt, T1 par1, T2 par2, T3 par3, T4 par4)
	{
		string str = string.Format(fmt, par1, par2, par3, par4);
		LogErr(str);
	}
	
	public static void	LogErr<T1, T2, T3, T4, T5>(string fmt, T1 par1, T2 par2, T3 par3, T4 par4, T5 par5)
	{
		string str = string.Format(fmt, par1, par2, par3, par4, par5);
		LogErr(str);
	}
	
	/// <summary>
	/// Instance member, so callers need a Dbg object; returns the current managed call stack as
	/// text.
	/// </summary>
	public string GetStack()
	{
		return Environment.StackTrace;
	}
	
	public void LogStack()
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log(GetStack());
		}
	}
	
	/// <summary>
	/// Logs the stack only when bCond is false, in the manner of an assertion, and only in a debug
	/// build.
	/// </summary>
	public void LogStack(bool bCond)
	{
		if(!bCond && Debug.isDebugBuild)
		{
			Debug.Log(GetStack());
		}
	}

		
	/// <summary>
	/// Reports through LogErr when cond is false, in any build; the caller continues either way.
	/// </summary>
	public static void	Assert<T1>(bool cond, T1 msg)
	{	
		if(cond)
			return;
		LogErr(msg);
	}
	
	/// <summary>
	/// The message is formatted only when the assertion fails, so passing checks cost no
	/// string.Format.
	/// </summary>
	public static void	Assert<T1>(bool cond, string fmt, T1 par1)
	{
		if(cond)
			return;
		LogErr(fmt, par1);
	}
	
	public static void	Assert<T1, T2>(bool cond, string fmt, T1 par1, T2 par2)
	{
		if(cond)
			return;
		LogErr(fmt, par1, par2);
	}
	
	public static void	Assert<T1, T2, T3>(bool cond, string fmt, T1 par1, T2 par2, T3 par3)
	{
		if(cond)
			return;
		LogErr(fmt, par1, par2, par3);
	}
	
	public static void	Assert<T1, T2, T3, T4>(bool cond, string fmt, T1 par1, T2 par2, T3 par3, T4 par4)
	{
		if(cond)
			return;
		LogErr(fmt, par1, par2, par3, par4);
	}
	
	public static void	Assert<T1, T2, T3, T4, T5>(bool cond, string fmt, T1 par1, T2 par2, T3 par3, T4 par4, T5 par5)
	{
		if(cond)
			return;
		LogErr(fmt, par1, par2, par3, par4, par5);
	}		
}
