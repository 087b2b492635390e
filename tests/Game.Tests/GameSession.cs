// Starts the game the way the player program does (the first scene, then frames) in a persistent folder of
// its own, and drives it with the player's commands.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameSession : IDisposable
{
	public readonly string Folder;

	public GameSession(string folder = null)
	{
		Folder = folder ?? NewFolder();
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DIR", Folder);
		Environment.SetEnvironmentVariable("GAME_LOG", "0");
		EngineHost.Reset();
		AsInAFreshProcess();
		Scene.Load();
		EngineHost.Frame();
	}

	private static (FieldInfo field, object value)[] _freshStatics;

	/// <summary>
	/// Puts the game's static fields back to the values they had before the first start, as a new process
	/// would have them (a start in the same process would otherwise see the last one's flags and handlers).
	/// </summary>
	private static void AsInAFreshProcess()
	{
		if (_freshStatics == null)
		{
			_freshStatics = typeof(MainController).Assembly.GetTypes()
				.Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsInitOnly && !f.IsLiteral)
				.Select(f => (f, f.GetValue(null)))
				.ToArray();
		}
		foreach (var (field, value) in _freshStatics)
		{
			field.SetValue(null, value);
		}
	}

	public static string NewFolder()
	{
		var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	/// <summary>Runs frames until the main menu's buttons show (the start takes a few seconds of game time).</summary>
	public GameSession ToMainMenu()
	{
		Wait(8);
		return this;
	}

	public void Wait(float seconds)
	{
		EngineHost.Run(seconds);
	}

	public void Do(string command)
	{
		Commands.Run(command, TextWriter.Null);
	}

	public string Screen()
	{
		var output = new StringWriter();
		Commands.Screen(output);
		return output.ToString();
	}

	public void Dispose()
	{
		EngineHost.Quit();
		EngineHost.Reset();
	}

	/// <summary>Runs the player program as its own process on a script, as a person restarting the game would.</summary>
	public static string RunPlayer(string folder, string script, params (string, string)[] settings)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "player.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		start.Environment["GAME_PERSISTENT_DIR"] = folder;
		start.Environment["GAME_LOG"] = "0";
		foreach (var (name, value) in settings)
		{
			start.Environment[name] = value;
		}
		using (var process = Process.Start(start))
		{
			process.StandardInput.Write(script);
			process.StandardInput.Close();
			process.ErrorDataReceived += (s, e) => { };
			process.BeginErrorReadLine();
			var output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}
}
