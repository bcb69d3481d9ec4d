using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The game keeps static singletons: the tests that share the one in-process scene must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host as a process of its own, on a data folder, with typed commands.</summary>
static class HostProcess
{
	public static string NewDataFolder() { return Directory.CreateTempSubdirectory("jumprope-test").FullName; }

	public static string RunAs(string data, string player, params string[] commands)
	{
		string dotnet = Environment.ProcessPath != null && Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
		var start = new ProcessStartInfo(dotnet, "example.dll") {
			WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
		};
		start.Environment["JUMPROPE_DATA"] = data;
		start.Environment["JUMPROPE_PLAYER"] = player;
		using var process = Process.Start(start);
		process.StandardInput.Write(string.Join("\n", commands) + "\n");
		process.StandardInput.Close();
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		Assert.Equal(0, process.ExitCode);
		return output;
	}

	public static string Run(string data, params string[] commands) { return RunAs(data, "local-player", commands); }

	/// <summary>What each `screen` command printed, in order.</summary>
	public static string[] Screens(string output)
	{
		return Regex.Matches(output, @"^> screen\n(.*?)(?=^> |\z)", RegexOptions.Multiline | RegexOptions.Singleline).Select(m => m.Groups[1].Value).ToArray();
	}

	public static string LastScreen(string output) { return Screens(output).Last(); }

	/// <summary>The commands of a round that ends at score 1: start, score, land, hit, decline.</summary>
	public static readonly string[] RoundOfOne = { "tap 20 150", "rope", "wait 1", "rope", "wait 1", "tap 109 223", "wait 1" };

	/// <summary>The commands of a round that ends at score 0: start, land, hit, decline.</summary>
	public static readonly string[] LostRound = { "tap 20 150", "wait 1", "rope", "wait 1", "tap 109 223", "wait 1" };

	public static string[] Commands(params object[] parts)
	{
		return parts.SelectMany(p => p is string s ? new[] { s } : (string[])p).ToArray();
	}
}

/// <summary>The one in-process scene that serves the whole test run, on a temporary data folder.
/// Its player speaks French, so that texts fall back to English.</summary>
static class Scene
{
	static Scene()
	{
		string data = HostProcess.NewDataFolder();
		Environment.SetEnvironmentVariable("JUMPROPE_DATA", data);
		Game.persistentDataPath = data;
		new Identity().SetLanguage("fr");
		Capture(Host.Build);
	}

	public static void Ensure() { }

	public static string Capture(Action action)
	{
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try { action(); } finally { Console.SetOut(console); }
		return output.ToString();
	}

	public static string Run(params string[] commands) { return Capture(() => { foreach (var c in commands) Host.Run(c); }); }
}
