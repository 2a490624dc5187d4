using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

// Starts the program as the example's start does, in a fresh data folder, and records what the
// scripts log and what the phone's Java side hears.
static class TestApp
{
	public static readonly List<string> Log = new List<string>();
	public static readonly List<string> Java = new List<string>();
	static bool hooked;

	[DllImport("ZalraVik")] public static extern void zalravikStubSetSeen(string name, int on);

	// args are the example's options; the scene is loaded at once. Gives the data folder.
	public static string Start(string scene, params string[] args)
	{
		Host.Reset();
		zalravikStubSetSeen(null, 0);
		string data = Path.Combine(Path.GetTempPath(), "artest-" + Path.GetRandomFileName());
		if (Program.Setup(new[] { "--data", data }.Concat(args).ToArray()) == null) throw new ArgumentException("bad options");
		var javaSide = Host.JavaHandler;
		Host.JavaHandler = (c, m, a) => { Java.Add(m + " " + string.Join(",", a)); return javaSide(c, m, a); };
		if (!hooked) { hooked = true; Application.logMessageReceived += (text, stack, type) => Log.Add(text); }
		Log.Clear();
		Java.Clear();
		Host.LoadScene(scene);
		return data;
	}

	// Runs frames until the condition holds, at most the given seconds of game time.
	public static bool RunUntil(Func<bool> condition, float seconds = 10f)
	{
		for (int i = 0; i < seconds * 30 && !condition(); i++) Host.Frame();
		return condition();
	}

	public static GameObject Find(string path) => GameObject.Find(path);
}
