/*
 * Forwards a message and an optional context object to Unity's Debug.Log or Debug.LogError, but
 * only while ZalraVikEngine.ISDEBUG is true; otherwise each call does nothing.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

class LogUtil
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void Log(object message, UnityEngine.Object context = null)
	{
		if (!ZalraVikEngine.ISDEBUG)
		{
			return;
		}
		Debug.Log(message, context);
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void LogError(object message, UnityEngine.Object context = null)
	{
		if (!ZalraVikEngine.ISDEBUG)
		{
			return;
		}
		Debug.LogError(message, context);
	}
}
