// Cabinet hardware and server jobs through the game's managers on a boot-like root object: I/O board (native stand-in),
// LED controller, dongle and the metrics server (stand-in reached through the http_proxy setting).
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using DRAVATRO;
using GameServer;
using UnityEngine;
using Xunit;

public class HardwareTests : IDisposable
{
	[DllImport("KaboomAdrioFxPlusFourFeeders64")] static extern int StandIn_InjectEvent(int i_Kind, int i_Value);
	[DllImport("KaboomAdrioFxPlusFourFeeders64")] static extern byte GetTicketFeederCountAdrio5(ushort[] o_Fed);

	private readonly string m_OldProxy = Environment.GetEnvironmentVariable("http_proxy");

	// The managers these jobs need awake, on a root named as in the boot scene, in boot order, then the job's own manager.
	// KaboomManager drives the four-feeder board; ArcadeManager stays disabled, as its Start joins the gameplay manager.
	private static void Boot(Action<GameObject> i_Extra = null)
	{
		Host.Reset();
		Host.DataFolder = Path.Combine(Path.GetTempPath(), "hw-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Host.DataFolder);
		GameObject l_Root = new GameObject("ApplicationManager");
		l_Root.SetActive(false);
		l_Root.AddComponent<CheatsManager>();
		l_Root.AddComponent<SaveGameManager>();
		l_Root.AddComponent<MatrixManager>();
		l_Root.AddComponent<ServerRequestManager>();
		KaboomManager l_Kaboom = l_Root.AddComponent<KaboomManager>();
		l_Kaboom.m_KaboomBoard = KaboomManager.KaboomBoard.KaboomAdrioFxPlusFourFeeders;
		l_Kaboom.m_BackupCoins = true;
		l_Root.AddComponent<OperatorMenu>();
		l_Root.AddComponent<ArcadeManager>().enabled = false;
		i_Extra?.Invoke(l_Root);
		l_Root.SetActive(true);
		Host.Step();
	}

	// Frames with a pause after each, so the board worker and the LED sender threads get their turn.
	private static bool StepUntil(Func<bool> i_Done)
	{
		for (int i = 0; i < 300 && !i_Done(); i++)
		{
			Host.Step();
			Thread.Sleep(5);
		}
		return i_Done();
	}

	public void Dispose()
	{
		Host.Reset();
		Environment.SetEnvironmentVariable("http_proxy", m_OldProxy);
	}

	[Fact]
	public void BoardConnectsTakesCoinsAndButtonsAndFeedsTheTicketsGiven()
	{
		Boot();
		var l_Keys = new System.Collections.Generic.List<KaboomButton.Button>();
		KaboomManager.Instance.RegisterOnKeyboardEventCallback(l_Keys.Add);
		ArcadeManager.Instance.CheckBoard();
		Assert.Equal(ArcadeManager.ErrorType.NONE, ArcadeManager.Instance.ArcadeError);

		Assert.Equal(1, StandIn_InjectEvent(0, 1));
		StandIn_InjectEvent(2, 1);
		StandIn_InjectEvent(2, 0);
		Host.Step();
		Assert.Equal(1, KaboomManager.Instance.GetCoinCount(ID.One));
		Assert.Contains("\"Coins1\":\"1\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "ArcadeCoins.json")));
		Assert.Equal(new[] { KaboomButton.Button.BUTTON_PLAYER1_DOWN_PRESS, KaboomButton.Button.BUTTON_PLAYER1_DOWN_RELEASE }, l_Keys.ToArray());

		Assert.True(ArcadeManager.Instance.GiveTicket(ID.One, 3));
		ushort[] l_Fed = new ushort[5];
		Assert.True(StepUntil(() => GetTicketFeederCountAdrio5(l_Fed) == 0 && l_Fed[0] == 3 && !KaboomManager.Instance.IsGivingTickets(0)));
		Assert.Equal(new ushort[] { 3, 0, 0, 0, 0 }, l_Fed);
		// At a ticket value of 2 a single unit is paid as a whole ticket, after which nothing is owed.
		OperatorMenu.Instance.TicketValue = 2;
		Assert.True(ArcadeManager.Instance.GiveTicket(ID.One, 1));
		Assert.True(StepUntil(() => GetTicketFeederCountAdrio5(l_Fed) == 0 && l_Fed[0] == 4 && !KaboomManager.Instance.IsGivingTickets(0)));
		ushort l_Owed = 1;
		KaboomManager.Instance.GetTicketsOwed(0, ref l_Owed);
		Assert.Equal(0, l_Owed);

		// Tearing the world down closes the board and ends its worker thread.
		Host.Reset();
		Assert.True(SpinWait.SpinUntil(() => KaboomAdrioFxPlusFourFeeders.Instance.IsDone, 2000));
	}

	[Fact]
	public void LedAnimationFramesReachTheController()
	{
		// Two strips; the animation lights strip 1 red, then green, 50 ms each.
		Boot(r =>
		{
			Host.RegisterResource("LED/Animations/BD_attract_01", new TextAsset("{\"controller\":[4,3],\"used_channels\":[1],\"frames\":{\"delays\":[2,50],\"data\":[2,3,1,2,3,2]},\"palette\":[0,0,0,255,0,0,0,255,0]}"));
			r.AddComponent<LEDManager>().m_ControllerChannelDescription.AddRange(new[] { 4, 3 });
		});
		Assert.True(LEDManager.Instance.PlayLEDAnimation("BD_attract_01", LEDManager.PlaybackMode.PBM_LOOP));
		Assert.True(StepUntil(() => LedControllerLib.LedController.LastInstance.GetStripPixels(1)[2].un8Red == 255));
		Assert.True(StepUntil(() => LedControllerLib.LedController.LastInstance.GetStripPixels(1)[2].un8Grn == 255));
		Assert.Equal(0, LedControllerLib.LedController.LastInstance.GetStripPixels(0)[0].un8Red);
	}

	[Fact]
	public void DongleCheckFindsNoDongle()
	{
		Boot();
		int l_Serial = 0;
		MatrixManager.Instance.Dongle = MatrixManager.MatrixDongle.Red;
		Assert.Equal(MatrixManager.MatrixError.MATRIX_NO_DONGLE_FOUND, MatrixManager.Instance.GetSerial(ref l_Serial));
		Assert.Equal(-1, l_Serial);
	}

	[Fact]
	public void MetricsReachTheServerStandInAndTheSuccessReplySendsTheRest()
	{
		GameServerStandIn l_Server = new GameServerStandIn();
		l_Server.Start();
		try
		{
			Environment.SetEnvironmentVariable("http_proxy", l_Server.Address);
			Boot(r => r.AddComponent<MetricManager>());
			for (int i = 0; i < 51; i++)
				MetricManager.Instance.AddMetric(ValnorexMetricIDs.SMID_PAIDGAME_STATS, i, 0, 0, 1, 2, 3);
			MetricManager.Instance.SendMetrics(true);
			Assert.Equal(1, MetricManager.Instance.UnsentCount);
			Host.Run(2.5f);
			var l_Requests = l_Server.GetRequests().Where(r => r.m_Path.EndsWith("main.php")).ToList();
			Assert.Equal(2, l_Requests.Count);
			Assert.Equal("/rampage/main.php", l_Requests[0].m_Path);
			Assert.StartsWith("request={\"action\":\"metric\", \"device_id\":\"-1\"", System.Text.Encoding.UTF8.GetString(l_Requests[0].m_Body));
			Assert.Equal(0, MetricManager.Instance.UnsentCount);
		}
		finally
		{
			l_Server.Stop();
		}
	}
}
