using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

public class MultiplayerTests
{
	private const string Port = "5377";
	private const string Game = "UI Root/GameScreen(Clone)/";

	[Fact]
	public void TwoPlayersMeetPlayAndASurrenderGivesTheOtherTheWinWithBothRanksSaved()
	{
		var deadline = DateTime.Now.AddMinutes(3);
		using (var a = new Player(deadline))
		using (var b = new Player(deadline))
		{
			var mover = ToBattle(a, b);
			if (mover == null)
			{
				return;
			}
			var other = mover == a ? b : a;

			// The cheapest card of the opening hand that hits goes onto the board; the other side sees
			// it there.
			var unit = Regex.Matches(mover.Do("screen"), @"Player/Hand/([^/\n]+)/Content/Cost = (\d+)\n.*/Damage = [1-9]")
				.OrderBy(m => int.Parse(m.Groups[2].Value)).First().Groups[1].Value;
			mover.Do("drag " + Game + "Player/Hand/" + unit + " " + Game + "Player/FirstLine/Slot0");
			var name = Regex.Replace(unit, "#\\d+$", "");
			Until(() => other.Do("screen").Contains("Opponent/FirstLine/Slot0/" + name + "/"), a, b);

			other.Do("click " + Game + "BackButton");
			other.Do("click UI Root/SettingsScreen(Clone)/Buttons/SurrenderButton");
			Until(() => mover.Do("screen").Contains("ResultText = VICTORY") &&
			            other.Do("screen").Contains("ResultText = DEFEAT"), a, b);
			// MLRankELO after one game against 1000: (1000 + 400) / 1, and (1000 - 400) / 1 for the loser.
			Assert.Contains("WinBox/Rank = Your rank: 1400", mover.Do("screen"));
			a.Quit();
			b.Quit();
			Assert.Equal(1400m, SavedRank(mover.Folder));
			Assert.Equal(600m, SavedRank(other.Folder));
		}
	}

	[Fact]
	public void APlayerWhoseTurnRunsOutLosesAndTheOtherWins()
	{
		var deadline = DateTime.Now.AddMinutes(3);
		using (var a = new Player(deadline))
		using (var b = new Player(deadline))
		{
			var mover = ToBattle(a, b);
			if (mover == null)
			{
				return;
			}
			var other = mover == a ? b : a;
			// The turn timer (60 s) runs out; the loss reaches the other side as a surrender.
			mover.Do("wait 61");
			Until(() => other.Do("screen").Contains("ResultText = VICTORY") &&
			            mover.Do("screen").Contains("ResultText = DEFEAT"), a, b);
		}
	}

	[Fact]
	public void WhenThePlayerWhoLookedFirstLeavesMidBattleTheOneWhoStaysWins()
	{
		var deadline = DateTime.Now.AddMinutes(3);
		using (var a = new Player(deadline))
		using (var b = new Player(deadline))
		{
			if (ToBattle(a, b) == null)
			{
				return;
			}
			a.Quit();
			Until(() => b.Do("screen").Contains("Your opponent has left the game."), b);
			Until(() => b.Do("screen").Contains("ResultText = VICTORY"), b);
			Assert.Contains("WinBox/Rank = Your rank: 1400", b.Do("screen"));
		}
	}

	/// <summary>
	/// Both look for an opponent in the multiplayer menu, meet, get ready and play; gives the one
	/// whose turn it is once both have drawn their opening hands. The game refuses multiplayer on
	/// Intel machines and says so: null there.
	/// </summary>
	private static Player ToBattle(Player a, Player b)
	{
		foreach (var p in new[] { a, b })
		{
			p.Do("wait 8");
			p.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 20");
			p.Do("click UI Root/HomeScreen(Clone)/Buttons/MultiplayerButton");
		}
		if (PlatformDetect.GetPlatformCode().Contains("86"))
		{
			Assert.Contains("Multiplayer is not available on this device.", a.Do("screen"));
			return null;
		}
		a.Do("click UI Root/MultiplayerScreen(Clone)/FindOpponentButton");
		Until(() => a.Log.Contains("OnCreateRoom"), a);
		b.Do("click UI Root/MultiplayerScreen(Clone)/FindOpponentButton");
		Until(() => a.Do("screen").Contains("BattlePreparingScreen(Clone)/Player/ReadyButton") &&
		            b.Do("screen").Contains("BattlePreparingScreen(Clone)/Player/ReadyButton"), a, b);
		a.Do("click UI Root/BattlePreparingScreen(Clone)/Player/ReadyButton");
		b.Do("click UI Root/BattlePreparingScreen(Clone)/Player/ReadyButton");
		Until(() => a.Log.Contains("Starting the game") && b.Log.Contains("Starting the game"), a, b);
		return a.Do("screen").Contains("TurnButton/TextImage/Label = END TURN") ? a : b;
	}

	private static decimal SavedRank(string folder)
	{
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DIR", folder);
		return DataSaver.LoadData(string.Empty).Player.EloRating.CurrentRating;
	}

	/// <summary>Runs both players' frames a little at a time, as two devices side by side, until done.</summary>
	private static void Until(Func<bool> done, params Player[] players)
	{
		for (int i = 0; !done(); i++)
		{
			Assert.True(i < 300, "the players never got there");
			foreach (var p in players)
			{
				p.Do("wait 0.2");
			}
			Thread.Sleep(10);
		}
	}

	/// <summary>
	/// A player program fed one command at a time. An unknown command follows each one, and its echo
	/// marks the end of the answer. Past the deadline it is killed.
	/// </summary>
	private sealed class Player : IDisposable
	{
		public readonly string Folder = GameSession.NewFolder();
		private readonly StringBuilder _log = new StringBuilder();
		private readonly Process _process;
		private readonly DateTime _deadline;
		private int _marks;

		public Player(DateTime deadline, string port = Port)
		{
			_deadline = deadline;
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "player.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			start.Environment["GAME_PERSISTENT_DIR"] = Folder;
			start.Environment["PHOTON_PORT"] = port;
			start.Environment["GAME_LOG"] = "1";
			_process = Process.Start(start);
			_process.ErrorDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
			_process.BeginErrorReadLine();
		}

		public string Log
		{
			get { lock (_log) return _log.ToString(); }
		}

		public string Do(string command)
		{
			var mark = "mark" + ++_marks;
			_process.StandardInput.WriteLine(command + "\n" + mark);
			var output = new StringBuilder();
			while (true)
			{
				var line = _process.StandardOutput.ReadLineAsync();
				if (!line.Wait(TimeSpan.FromTicks(Math.Max(0, (_deadline - DateTime.Now).Ticks))) || line.Result == null)
				{
					throw new TimeoutException("the player program stopped answering at: " + command);
				}
				if (line.Result == "unknown command: " + mark)
				{
					return output.ToString();
				}
				output.Append(line.Result).Append('\n');
			}
		}

		public void Quit()
		{
			_process.StandardInput.WriteLine("quit");
			Assert.True(_process.WaitForExit(30000));
		}

		public void Dispose()
		{
			if (!_process.HasExited)
			{
				_process.Kill(true);
			}
			_process.Dispose();
		}
	}

	[Fact]
	public void AfterAFailedConnectTheNextSearchOpensTheBattleScreenOnce()
	{
		var deadline = DateTime.Now.AddMinutes(3);
		// A port that is taken but takes no connections: the meeting point can't be reached there.
		// (ProtocolType.Unspecified: no shared use of the address, which a Tcp socket would allow.)
		var blocker = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Unspecified);
		blocker.Bind(new IPEndPoint(IPAddress.Loopback, 0));
		var port = ((IPEndPoint)blocker.LocalEndPoint).Port.ToString();
		using (var a = new Player(deadline, port))
		using (var b = new Player(deadline, port))
		{
			foreach (var p in new[] { a, b })
			{
				p.Do("wait 8");
				p.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 20");
				p.Do("click UI Root/HomeScreen(Clone)/Buttons/MultiplayerButton");
			}
			if (PlatformDetect.GetPlatformCode().Contains("86"))
			{
				return;
			}
			a.Do("click UI Root/MultiplayerScreen(Clone)/FindOpponentButton");
			Until(() => a.Do("screen").Contains("MultiplayerScreen(Clone)/ErrorWindow/CloseButton"), a);
			a.Do("click UI Root/MultiplayerScreen(Clone)/ErrorWindow/CloseButton");
			blocker.Dispose();

			a.Do("click UI Root/MultiplayerScreen(Clone)/FindOpponentButton");
			Until(() => a.Log.Contains("OnCreateRoom"), a);
			b.Do("click UI Root/MultiplayerScreen(Clone)/FindOpponentButton");
			Until(() => a.Do("screen").Contains("BattlePreparingScreen(Clone)/Player/ReadyButton"), a, b);
			a.Do("wait 1");

			Assert.DoesNotContain("BattlePreparingScreen(Clone)#2", a.Do("screen"));
		}
	}
}
