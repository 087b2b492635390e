// The start: loads the first scene, runs frames and reads typed commands on standard input, a stand-in for
// the screen and the touch input. Commands: wait SECONDS, screen, click PATH, dclick PATH,
// drag PATH ONTO-PATH, type PATH TEXT, back, quit. Run with --photon-relay PORT, it is the multiplayer
// meeting point instead (the stand-in for the Photon cloud), started by the first player that looks.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 2 && args[0] == "--photon-relay")
		{
			return PhotonRelay.Run(int.Parse(args[1])) ? 0 : 1;
		}
		Scene.Load();
		EngineHost.Frame();
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			try
			{
				if (!Commands.Run(line, Console.Out))
				{
					break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		EngineHost.Quit();
		return 0;
	}
}
