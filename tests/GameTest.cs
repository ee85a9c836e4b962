using System;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine (no objects, PlayerPrefs empty), nothing paid at the billing
// stand-in, and the host's setup done.
public abstract class GameTest
{
	protected GameTest()
	{
		Host.Reset();
		IAP.ResetForTest();
		Setup.Init();
	}

	// Typed commands, one a line, as the program takes them; returns what they printed.
	protected static string Run(params string[] lines) =>
		string.Join("\n", lines.Select(Commands.Run).Where(o => o != ""));

	protected static void Load(string scene)
	{
		Application.LoadLevel(scene);
		Host.Frame();
	}

	// What the engine logs (standard output and error) while a runs.
	protected static string Log(Action a)
	{
		var w = new System.IO.StringWriter();
		var (o, e) = (Console.Out, Console.Error);
		Console.SetOut(w);
		Console.SetError(w);
		try { a(); }
		finally { Console.SetOut(o); Console.SetError(e); }
		return w.ToString();
	}

	// Runs frames (with a short pause each, so backend answers arrive) until cond holds; a busy
	// machine gets at least 5 s.
	protected static bool WaitFor(Func<bool> cond, int maxFrames = 600)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 0; i < maxFrames || clock.ElapsedMilliseconds < 5000; i++)
		{
			if (cond()) return true;
			Host.Frame();
			System.Threading.Thread.Sleep(1);
		}
		return cond();
	}
}
