/*
 * Drives GameWatcher's jobs through its own code in a scratch working folder, with the stand-ins of
 * stubs/GameWatcher first on PATH: the Delay argument through Mono's trace of the call that
 * Program.Main makes to the form's constructor, and the checks by calling the form's timer handler
 * instead of waiting for its intervals.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameWatcher;
using Xunit;

public class GameWatcherTests : IDisposable
{
	private const string c_HeartBeat = @"C:\Rampage\Game\Game.run";
	private static readonly string s_Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/GameWatcher"));
	private static readonly MethodInfo s_Tick = typeof(AA).GetMethod("timer_time_Tick", BindingFlags.Instance | BindingFlags.NonPublic);
	private readonly string m_Work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gamewatcher-" + Guid.NewGuid().ToString("N"))).FullName;
	private readonly AA m_Form;
	private Process m_Game;

	static GameWatcherTests()
	{
		Environment.SetEnvironmentVariable("PATH", s_Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
	}

	public GameWatcherTests()
	{
		Directory.SetCurrentDirectory(m_Work);
		// The arguments that Program.Main builds.
		m_Form = new AA("C:", @"C:\GameWatcher\GameRestore.bat", "Game", "Rampage", @"C:\Rampage", @"C:\GameWatcher", false, 1);
	}

	public void Dispose()
	{
		m_Game?.Kill();
		WaitGame(false);
		m_Form.Dispose();
		Directory.SetCurrentDirectory(Path.GetTempPath());
		Directory.Delete(m_Work, true);
	}

	private string Feedback => m_Form.Controls["label_Feeback"].Text;

	private void Tick(int i_Count)
	{
		for (int i = 0; i < i_Count; i++)
			s_Tick.Invoke(m_Form, new object[] { null, EventArgs.Empty });
	}

	private void StartGame()
	{
		// The game stand-in in its hung mode (running, the tests write the heartbeat themselves), left
		// behind by a shell and taken by its id only once it runs as Game: Mono names a process that it
		// holds from before its exec (its own child too) by its full path, which "Game" does not match.
		ProcessStartInfo info = new ProcessStartInfo("sh", "-c '\"$0\" hung & echo $!' " + Path.Combine(s_Stubs, "game.sh")) { UseShellExecute = false, RedirectStandardOutput = true };
		int iId = int.Parse(Process.Start(info).StandardOutput.ReadLine());
		WaitGame(true);
		m_Game = Process.GetProcessById(iId);
	}

	private static void WaitGame(bool i_Running)
	{
		for (int i = 0; i < 50 && Process.GetProcessesByName("Game").Length > 0 != i_Running; i++)
			Thread.Sleep(100);
	}

	private static string WaitCalls(string i_Call)
	{
		string sCalls = "";
		for (int i = 0; i < 100 && !sCalls.Contains(i_Call); i++, Thread.Sleep(100))
			sCalls = File.Exists("calls.log") ? File.ReadAllText("calls.log") : "";
		return sCalls;
	}

	[Theory]
	[InlineData("Delay:45", 45)]
	[InlineData("Delay:abc", 120)]
	[InlineData("", 120)]
	public void DelayArgumentGivesTheStartupDelay(string i_Argument, int i_Seconds)
	{
		ProcessStartInfo info = new ProcessStartInfo("mono", "--trace=M:GameWatcher.AA:.ctor \"" + typeof(AA).Assembly.Location + "\" " + i_Argument) { UseShellExecute = false, RedirectStandardOutput = true };
		using (Process watcher = Process.Start(info))
		{
			string sLine;
			while ((sLine = watcher.StandardOutput.ReadLine()) != null && !sLine.Contains("] ENTER: GameWatcher.AA:.ctor")) { }
			watcher.Kill();
			Assert.EndsWith(", " + i_Seconds + ")", sLine);
		}
	}

	[Fact]
	public void HealthyGameHasItsHeartbeatDeletedOnEachCycle()
	{
		StartGame();
		for (int iCycle = 0; iCycle < 2; iCycle++)
		{
			File.WriteAllText(c_HeartBeat, "");
			// (Init,) CheckGameRunningIn, CheckGameRunning finds Game, CheckGameCrashedIn.
			Tick(iCycle == 0 ? 4 : 3);
			Assert.True(File.Exists(c_HeartBeat));
			Tick(1);
			Assert.False(File.Exists(c_HeartBeat));
		}
		Assert.False(m_Form.Visible);
		Assert.False(File.Exists("calls.log"));
	}

	[Fact]
	public void MissingProcessShowsTheFormAndRestarts()
	{
		// Init, CheckGameRunningIn, then the process missing on both checks.
		Tick(4);
		Assert.False(m_Form.Visible);
		Tick(1);
		Assert.True(m_Form.Visible);
		Tick(1);
		Assert.Equal("shutdown /r /f /t 0\n", WaitCalls("shutdown"));
	}

	[Fact]
	public void MissingHeartbeatRunsTheRestoreScriptCountsDownAndRestarts()
	{
		// Mono's File.Exists sees the script as one file name, its Process.Start with slashes.
		Directory.CreateDirectory("C:/GameWatcher");
		File.Copy(Path.Combine(s_Stubs, "GameRestore.bat"), @"C:\GameWatcher\GameRestore.bat");
		File.Copy(Path.Combine(s_Stubs, "GameRestore.bat"), "C:/GameWatcher/GameRestore.bat");
		StartGame();
		Tick(6);
		Assert.False(m_Form.Visible);
		Tick(1);
		Assert.True(m_Form.Visible);
		Assert.Equal("GameRestore.bat Game\n", WaitCalls("GameRestore"));
		List<string> aTexts = new List<string>();
		for (int i = 0; i < 100 && aTexts.Count < 11; i++)
		{
			Tick(1);
			if (Feedback != "") aTexts.Add(Feedback); else Thread.Sleep(100);
		}
		Assert.Equal(Enumerable.Range(1, 10).Reverse().Select(n => "Game crashed. Rebooting in " + n + (n > 1 ? " seconds." : " second.")).Concat(new[] { "Game crashed. Rebooting now." }), aTexts);
		Tick(1);
		Assert.Equal("GameRestore.bat Game\nshutdown /r /f /t 0\n", WaitCalls("shutdown"));
	}

	[Fact]
	public void MissingRestoreScriptIsSkippedAndTheMachineRestarts()
	{
		StartGame();
		Tick(7);
		Assert.True(m_Form.Visible);
		Tick(1);
		Assert.Equal("shutdown /r /f /t 0\n", WaitCalls("shutdown"));
	}
}
