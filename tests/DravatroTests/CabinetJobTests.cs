/*
 * Drives the cabinet host end to end. Most tests reset the shared world with Boot, send input
 * lines through Cabinet.HandleLine via Type, and then check open windows, manager state, files in
 * the working folder and captured console output. Boot has to run before those checks, because it
 * sets the current directory, the data folder and the console writer that the assertions read.
 * Three tests instead start the host assembly as a separate mono process through HostProcess and
 * use its redirected standard input and output. Tests that check network traffic point http_proxy
 * at a local game server started in the test and inspect the requests it records.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using DRAVATRO;
using DRAVATRO.Audio;
using DravatroHost;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The cabinet's jobs from the host's start (DravatroHost.Cabinet.Boot), driven by typed input lines as the host reads them.
public class CabinetJobTests
{
	/// <summary>
	/// Sequential layout lets the native call fill the five ushort fields by reference in their
	/// declared order; only m_Cnt1 is read in this class.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct Fed { public ushort m_Cnt1, m_Cnt2, m_Cnt3, m_Cnt4, m_AllEmpty; }
	/// <summary>
	/// Native counter query, called before and after a payout to measure how many tickets feeder 1
	/// counted; its byte result is not used.
	/// </summary>
	[DllImport("KaboomAdrioFxPlusFourFeeders64")] static extern byte GetTicketFeederCountAdrio5(ref Fed o_Fed);

	/// <summary>
	/// Working folder of the latest Boot; a restart passes it back in so the saved files carry
	/// over.
	/// </summary>
	static string s_Folder;
	/// <summary>
	/// Installed as Console.Out by Boot and cleared on each boot, so log assertions only see output
	/// written since the last boot.
	/// </summary>
	static readonly StringWriter s_Log = new StringWriter();

	// A fresh world booted in a fresh working folder (or the given one, for a restart); standard output is captured.
	static void Boot(string i_Folder = null)
	{
		// Reset comes first so that no object from an earlier test survives into the new folder.
		Host.Reset();
		// With no folder given, a unique temp directory is named from a GUID in N format (32 hex
		// digits, no dashes); passing s_Folder back reuses the previous directory.
		s_Folder = i_Folder ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cabinet-" + Guid.NewGuid().ToString("N"))).FullName;
		// The tests look for the ForceReboot and Game.run markers in this folder, so it becomes
		// the host's working directory.
		Directory.SetCurrentDirectory(s_Folder);
		// Persistent files such as Persistent/ArcadeCoins.json and the savegame folder live under
		// this data folder.
		Host.DataFolder = Path.Combine(s_Folder, "UnityData");
		// The buffer is emptied before it is redirected again, so text from a previous test cannot
		// satisfy a Contains check.
		s_Log.GetStringBuilder().Clear();
		Console.SetOut(s_Log);
		Cabinet.Boot();
		Type("0.5");
	}

	// The host program as a child process in a fresh working folder, its standard input and output redirected.
	static ProcessStartInfo HostProcess()
	{
		// Each child process gets its own folder, so its marker and save files cannot collide with
		// another run.
		string l_Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cabinet-" + Guid.NewGuid().ToString("N"))).FullName;
		// The assembly path is quoted so that a location containing spaces stays one argument;
		// UseShellExecute must be false for standard input and output to be redirected.
		return new ProcessStartInfo("mono", "\"" + typeof(Cabinet).Assembly.Location + "\"") { WorkingDirectory = l_Folder, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
	}

	/// <summary>
	/// Each line has to be accepted by HandleLine. The line doubles as the assertion message, so a
	/// failure names the rejected line, and the lines after it are not sent.
	/// </summary>
	static void Type(params string[] i_Lines)
	{
		foreach (string l_Line in i_Lines)
			Assert.True(Cabinet.HandleLine(l_Line), l_Line);
	}

	static bool Open(WindowID.ID i_ID) { return WindowManager.Instance.WindowOpen(i_ID); }

	[Fact]
	public void BootWakesTheManagersOpensTheAttractWindowAndRewritesTheHeartbeat()
	{
		Boot();
		Assert.Equal("ApplicationManager", ArcadeGameplayManager.Instance.name);
		Assert.True(ApplicationManager.Exists() && WindowManager.Exists() && OperatorMenu.Instance.DataIsLoaded && KaboomManager.Instance.IsKaboomConnected());
		Assert.True(Open(WindowID.ID.AttractModeWindow));
		Assert.True(File.Exists(Path.Combine(s_Folder, "ForceReboot")));
		// Game.run is deleted here, so seeing it again after the 60 line shows the host rewrites
		// it later, not only at boot.
		File.Delete(Path.Combine(s_Folder, "Game.run"));
		Type("60");
		Assert.True(File.Exists(Path.Combine(s_Folder, "Game.run")));
	}

	[Fact]
	public void IdleAttractGoesToTheDemoAndBackToTheMenu()
	{
		Boot();
		// After 31 the demo window has replaced the attract window; after 35 the attract window is
		// back and the state is MenuState again.
		Type("31");
		Assert.True(Open(WindowID.ID.DemoModeWindow));
		Assert.False(Open(WindowID.ID.AttractModeWindow));
		Assert.Equal(ArcadeGameplayManager.State.DemoState, ArcadeGameplayManager.Instance.CurrentState);
		Type("35");
		Assert.True(Open(WindowID.ID.AttractModeWindow));
		Assert.False(Open(WindowID.ID.DemoModeWindow));
		Assert.Equal(ArcadeGameplayManager.State.MenuState, ArcadeGameplayManager.Instance.CurrentState);
	}

	[Fact]
	public void CoinKeysCreditEachSeatPlayTheCreditSoundAndBackUpTheCoins()
	{
		Boot();
		Type("C", "V", "V", "B", "N");
		// C, V, B and N go to the four seats in that order, so pressing V twice gives the 2 at
		// index 1; the fourth seat is addressed as (ID)3.
		Assert.Equal(new[] { 1, 2, 1, 1 }, new[] { ID.One, ID.Two, ID.Three, (ID)3 }.Select(i => (int)KaboomManager.Instance.GetCoinCount(i)));
		// First throws if no AudioEvent has this name, so a missing event fails the test here
		// rather than on a null reference.
		AudioEvent l_Sound = UnityEngine.Object.FindObjectsOfType<AudioEvent>().First(e => e.m_EventName == "ui_credit_enough");
		Assert.True(l_Sound.m_MySource.isPlaying);
		// The coin backup file is checked as raw JSON text: the second seat's two coins appear as
		// the string "2" under Coins2.
		Assert.Contains("\"Coins2\":\"2\"", File.ReadAllText(Path.Combine(Host.DataFolder, "Persistent", "ArcadeCoins.json")));
	}

	[Fact]
	public void AJoiningPlayerPaysAndTheSkippedCountdownRunsThroughTheIntoToPlayWithHudAndPopups()
	{
		Boot();
		// The game scene's camera, which the HUD moves before it shows the instruction popup (scene content is not written).
		Host.RegisterScene("Test", () =>
		{
			// The rig stays inactive while CameraController's private camera and container fields
			// are filled by reflection, so the controller only starts once they are set.
			var l_Rig = new GameObject("Camera");
			l_Rig.SetActive(false);
			var l_Controller = l_Rig.AddComponent<CameraController>();
			// Each AddComponent call makes a separate Camera, so m_Camera, m_CameraMin and
			// m_CameraMax are three different objects on the same rig.
			foreach (string l_Field in new[] { "m_Camera", "m_CameraMin", "m_CameraMax" })
				typeof(CameraController).GetField(l_Field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(l_Controller, l_Rig.AddComponent<Camera>());
			typeof(CameraController).GetField("m_Container", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(l_Controller, l_Rig.transform);
			l_Rig.SetActive(true);
		});
		// Without a credit the join key is refused, so no Player Ready line is logged.
		Type("Keypad1");
		Assert.DoesNotContain("Player Ready", s_Log.ToString());
		// After one coin the join goes through, and the seat's coin count falls back to 0 because
		// the credit is spent on it.
		Type("C", "Keypad1");
		Assert.Contains("Player Ready, ID : One", s_Log.ToString());
		Assert.Equal(0, KaboomManager.Instance.GetCoinCount(ID.One));
		Type("Keypad2", "1");
		Assert.True(Open(WindowID.ID.CutsceneWindow));
		// After 5 the Test scene registered above is the active scene, and the HUD is open in
		// PlayState.
		Type("5");
		Assert.Equal(ArcadeGameplayManager.State.PlayState, ArcadeGameplayManager.Instance.CurrentState);
		Assert.Equal("Test", SceneManager.GetActiveScene().name);
		Assert.True(Open(WindowID.ID.HUDWindow));
		// The instruction popup appears after 6.5, and the countdown popup 2.5 later.
		Type("6.5");
		Assert.True(Open(WindowID.ID.InstructionPopup));
		Type("2.5");
		Assert.True(Open(WindowID.ID.CountdownPopup));
	}

	[Fact]
	public void OperatorMenuEditsASettingThatSurvivesARestartShowsAndResetsStatsClearsCreditsAndResumes()
	{
		Boot();
		// A credit is inserted before the operator menu opens, so the clear-credits step later has
		// something to clear.
		Type("C", "O");
		var l_Popup = WindowManager.Instance.GetWindow<OperatorPopup>();
		// Keypad keys move through and select operator menu entries; this sequence leaves
		// CreditsPerGame at 2.
		Type("Keypad2", "Keypad1", "Keypad2");
		Assert.Equal(2, OperatorMenu.Instance.CreditsPerGame);
		Type("Keypad1", "Keypad1", "Keypad2");
		Assert.True(l_Popup.m_StatsParent.activeSelf && !l_Popup.m_OperatorParent.activeSelf);
		// LastResetGames is set directly to a non-zero value, so that the reset on the next keys
		// shows up as 0.
		OperatorMenu.Instance.LastResetGames = 5;
		Type("Keypad3", "Keypad2");
		Assert.Equal(0, OperatorMenu.Instance.LastResetGames);
		// This sequence clears the credits and closes the popup, so seat One's coin count is 0 and
		// the popup is gone.
		Type("Keypad1", "Keypad2", "Keypad1", "Keypad1", "Keypad1", "Keypad2", "0.5");
		Assert.Equal(0, KaboomManager.Instance.GetCoinCount(ID.One));
		Assert.False(Open(WindowID.ID.OperatorPopup));
		// Opening and leaving again must also clear m_IsOperatorActive, not only close the window.
		Type("O", "Keypad1", "Keypad2", "0.5");
		Assert.False(Open(WindowID.ID.OperatorPopup) || OperatorMenu.Instance.m_IsOperatorActive);
		// Restarting in the same folder reads back the saved CreditsPerGame of 2, not the default.
		Boot(s_Folder);
		Assert.Equal(2, OperatorMenu.Instance.CreditsPerGame);
	}

	[Fact]
	public void ErrorPopupsForTooManyCreditsOutOfTicketsAndFeederErrorShowAndCloseWithO()
	{
		Boot();
		Type("O");
		// Twenty-nine Keypad3 presses reach the entry that turns on IsNewJersey; O then leaves the
		// menu.
		Type(Enumerable.Repeat("Keypad3", 29).Concat(new[] { "Keypad2", "Keypad1", "Keypad2", "O" }).ToArray());
		Assert.True(OperatorMenu.Instance.IsNewJersey);
		// Forty coins in this mode raise the TooManyCredits error popup.
		Type(Enumerable.Repeat("C", 40).ToArray());
		Assert.True(Open(WindowID.ID.ErrorPopup));
		Assert.Equal(ArcadeManager.ErrorType.TooManyCredits, ArcadeManager.Instance.ArcadeError);
		// Closing the error with O also clears the coins, so the total count is 0.
		Type("O", "0.5");
		Assert.False(Open(WindowID.ID.ErrorPopup));
		Assert.Equal(0, KaboomManager.Instance.GetTotalCoinCount());
		// Feeder 1 runs out of tickets (board kind 3), then jams (kind 4), while it pays the tickets M gives; refilled/cleared after.
		foreach (var l_Fault in new[] { (3, ArcadeManager.ErrorType.OutOfTickets), (4, ArcadeManager.ErrorType.FeederError) })
		{
			// The fault is set on feeder 1 before M asks for tickets, so the payout runs into it;
			// board kind 0 clears it afterwards.
			Type("board " + l_Fault.Item1 + " 1", "M", "7");
			Assert.True(Open(WindowID.ID.ErrorPopup));
			Assert.Equal(l_Fault.Item2, ArcadeManager.Instance.ArcadeError);
			Type("O", "0.5", "board " + l_Fault.Item1 + " 0");
			Assert.False(Open(WindowID.ID.ErrorPopup));
		}
	}

	[Fact]
	public void TicketsArePaidThroughTheBoardAndTheResultScreenShowsEachPlayersTicketsAndSendsTheGamesMetric()
	{
		var l_Server = new GameServerStandIn();
		l_Server.Start();
		// The previous proxy value is kept so that the finally block can restore it for later
		// tests.
		string l_Proxy = Environment.GetEnvironmentVariable("http_proxy");
		Environment.SetEnvironmentVariable("http_proxy", l_Server.Address);
		try
		{
			Boot();
			Fed l_Before = new Fed();
			// Counters are read before and after; after M and the 2 line, feeder 1's counter must
			// have risen by exactly 2.
			GetTicketFeederCountAdrio5(ref l_Before);
			Type("M", "2");
			Fed l_After = new Fed();
			GetTicketFeederCountAdrio5(ref l_After);
			Assert.Equal(2, l_After.m_Cnt1 - l_Before.m_Cnt1);
			Type("C", "Keypad1", "Keypad2", "7");
			// Seat One's scaled tickets are captured as text before the result screen, to compare
			// with the ticket text that screen shows.
			string l_Tickets = ScoreManager.Instance.GetPlayerScoreInfos(ID.One).ScaledTicket.ToString();
			ArcadeGameplayManager.Instance.GotoResultScreen();
			Type("4");
			Assert.Equal("ResultScene", SceneManager.GetActiveScene().name);
			var l_Result = WindowManager.Instance.GetWindow<ResultPopup>();
			Assert.NotNull(l_Result);
			Assert.Equal(l_Tickets, l_Result.m_PlayersResultDisplay[0].m_Ticket.text);
			var l_Bodies = l_Server.GetRequests().Select(r => System.Text.Encoding.UTF8.GetString(r.m_Body));
			// The trailing comma after the metric id stops a prefix match, so mid 1 cannot match a
			// body holding mid 12.
			Assert.Contains(l_Bodies, b => b.Contains("\"action\":\"metric\"") && b.Contains("\"mid\":" + (int)ValnorexMetricIDs.SMID_PAIDGAME_STATS + ","));
		}
		finally
		{
			// Runs even when an assertion fails, so the proxy variable and the server do not leak
			// into other tests.
			Environment.SetEnvironmentVariable("http_proxy", l_Proxy);
			l_Server.Stop();
		}
	}

	// Two runs of the host program in one folder (ApplicationSettings reads the host's settings once a process), the save
	// and its backup damaged in between.
	[Fact]
	public void ADamagedSaveAndItsBackupAreResetAndSentToTheServerAsCorrupted()
	{
		var l_Server = new GameServerStandIn();
		l_Server.Start();
		var l_Start = HostProcess();
		string l_Folder = l_Start.WorkingDirectory;
		// The proxy is set only in the child's environment, not in the test process.
		l_Start.EnvironmentVariables["http_proxy"] = l_Server.Address;
		// Path without extension: the save is the .svg file and its backup the .bkg file.
		string l_Save = Path.Combine(l_Folder, "UnityData", "Persistent", "savegame", "OperatorMenu"), l_Output = null;
		int l_Before = 0;
		try
		{
			// The first run writes valid saves. Before the second run both files are overwritten
			// with eight arbitrary bytes.
			for (int l_Run = 0; l_Run < 2; l_Run++)
			{
				if (l_Run == 1)
				{
					foreach (string l_File in new[] { l_Save + ".svg", l_Save + ".bkg" })
						File.WriteAllBytes(l_File, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
					// Requests are counted here so that only those from the second run are
					// searched.
					l_Before = l_Server.GetRequests().Count;
				}
				using (Process l_Host = Process.Start(l_Start))
				{
					// Standard input is closed after the single line, and the process is expected
					// to exit within 20 seconds.
					l_Host.StandardInput.WriteLine("1");
					l_Host.StandardInput.Close();
					// Output is read to the end before waiting for exit, so a full output pipe
					// cannot block the child while the test waits.
					l_Output = l_Host.StandardOutput.ReadToEnd();
					Assert.True(l_Host.WaitForExit(20000));
				}
			}
			// l_Output holds only the last run's output, so this line comes from the damaged-save
			// run.
			Assert.Contains("Savegame corrupted : OperatorMenu will be resetted", l_Output);
			var l_Saves = l_Server.GetRequests().Skip(l_Before).Where(r => r.m_Path.EndsWith("save.php")).Select(r => System.Text.Encoding.UTF8.GetString(r.m_Body));
			// The corrupted save is uploaded to save.php with flag 1 and the file name
			// OperatorMenu.svg.
			Assert.Contains(l_Saves, b => b.Contains("\"flag\":1,") && b.Contains("\"name\":\"OperatorMenu.svg\""));
		}
		finally
		{
			l_Server.Stop();
		}
	}

	[Fact]
	public void AttractLedAnimationsReachTheController()
	{
		Boot();
		// The LED check waits 100 ms of real time instead of sending input lines.
		Thread.Sleep(100);
		var l_Pixels = LedControllerLib.LedController.LastInstance.GetStripPixels(0);
		// After booting into attract, strip 0's first pixel has full red and strip 1's first pixel
		// has full blue.
		Assert.Equal(255, l_Pixels[0].un8Red);
		Assert.Equal(255, LedControllerLib.LedController.LastInstance.GetStripPixels(1)[0].un8Blue);
	}

	// T in the menu starts the bot session: the bots are paid, one joins, and the ready countdown runs to the intro.
	[Fact]
	public void TInTheMenuHasABotPayAndJoinAndTheCountdownRunsToTheIntro()
	{
		Boot();
		// T starts the bot session. After 3 a bot is ready, but the state is still MenuState until
		// the countdown ends.
		Type("T", "3");
		Assert.Contains("Player Ready, ID : ", s_Log.ToString());
		Assert.Equal(ArcadeGameplayManager.State.MenuState, ArcadeGameplayManager.Instance.CurrentState);
		Type("10");
		Assert.True(Open(WindowID.ID.CutsceneWindow));
	}

	[Fact]
	public void BothMouseButtonsHeldOpenTheCheatsWindowWhosePanelsDraw()
	{
		Boot();
		// Holding both mouse buttons for the 1.5 line opens the cheats window, whose panel buttons
		// are drawn as text labels.
		Type("hold Mouse0", "hold Mouse1", "1.5");
		Assert.Contains("DRAVATRO.WindowManager", GUILayout.DrawnTexts);
		// Clicking the WindowManager panel draws its list of open windows, each name indented by
		// four spaces.
		Type("click DRAVATRO.WindowManager", "0.1");
		Assert.Contains("    AttractModeWindow", GUILayout.DrawnTexts);
	}

	// The cheats window's AssetViewer panel has a button that clears the running objects and loads the asset viewer scene;
	// the host's screen line then names that scene.
	[Fact]
	public void AssetViewerCheatButtonLoadsTheAssetViewerScene()
	{
		Boot();
		bool l_Built = false;
		// The scene builder only sets a flag, so l_Built shows the load reached this scene.
		Host.RegisterScene(DRAVATRO.AssetViewer.AssetViewerManager.PathScene, () => l_Built = true);
		Type("hold Mouse0", "hold Mouse1", "1.5", "click AssetViewer", "0.1", "click Load Asset Viewer", "0.1");
		Assert.True(l_Built);
		Assert.Equal("AssetViewer", SceneManager.GetActiveScene().name);
		// Loading the asset viewer clears the running objects, so ApplicationManager no longer
		// exists.
		Assert.False(ApplicationManager.Exists());
		Type("screen");
		// The screen line lists the windows (none here), the GUI and then the scene name last.
		Assert.Contains(s_Log.ToString().Split('\n'), l => l.StartsWith("Windows:  | GUI: ") && l.TrimEnd().EndsWith(" | Scene: AssetViewer"));
	}

	[Fact]
	public void EscapeEndsTheHostProcessAndDeletesTheMarkers()
	{
		var l_Start = HostProcess();
		string l_Folder = l_Start.WorkingDirectory;
		using (Process l_Host = Process.Start(l_Start))
		{
			l_Host.StandardInput.WriteLine("1");
			l_Host.StandardInput.Flush();
			// Polls for Game.run at most 100 times at 100 ms, about 10 seconds, before checking
			// the markers.
			for (int i = 0; i < 100 && !File.Exists(Path.Combine(l_Folder, "Game.run")); i++)
				Thread.Sleep(100);
			Assert.True(File.Exists(Path.Combine(l_Folder, "ForceReboot")));
			l_Host.StandardInput.WriteLine("Escape");
			l_Host.StandardInput.Flush();
			Assert.True(l_Host.WaitForExit(20000));
		}
		// Both markers are deleted when Escape ends the process.
		Assert.False(File.Exists(Path.Combine(l_Folder, "Game.run")) || File.Exists(Path.Combine(l_Folder, "ForceReboot")));
	}
}
