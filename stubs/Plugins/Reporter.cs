// Stand-in for the Unity "Reporter" log viewer asset that ReporterGUI forwards its OnGUI to: while
// enabled it collects the engine's log lines (Application.logMessageReceived) and OnGUIDraw draws the
// count and the newest lines as IMGUI labels.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public int maxLines = 500;
	public int shownLines = 20;

	readonly List<string> lines = new List<string>();

	public int Count { get { return lines.Count; } }

	void OnEnable()
	{
		Application.logMessageReceived += CaptureLog;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= CaptureLog;
	}

	void CaptureLog(string condition, string stackTrace, LogType type)
	{
		lines.Add(type == LogType.Log ? condition : type + ": " + condition);
		if (lines.Count > maxLines)
			lines.RemoveAt(0);
	}

	public void Clear()
	{
		lines.Clear();
	}

	public void OnGUIDraw()
	{
		GUILayout.Label("Log (" + lines.Count + ")");
		for (int i = System.Math.Max(0, lines.Count - shownLines); i < lines.Count; i++)
			GUILayout.Label(lines[i]);
	}
}
