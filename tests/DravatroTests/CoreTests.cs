/*
 * Unit tests for core pieces that run without the cabinet: StateMachine call order and deferred
 * state changes, frame dispatch in UpdateManager and CallbackQueueManager driven by Host.Step, and
 * the save-file value encoding round-tripped through DataTransform. NewWorld is shared with
 * FrameworkTests, so every test that builds objects starts from a reset world with its own data
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRAVATRO;
using DRAVATRO.Serialization;
using GarleRex;
using UnityEngine;
using Xunit;

public class CoreTests
{
	// A fresh world with its own data folder, as each test starts.
	internal static void NewWorld()
	{
		Host.Reset();
		// A GUID-named temp folder keeps files written by one test out of the next test's data
		// folder.
		Host.DataFolder = Path.Combine(Path.GetTempPath(), "dravatro-test-" + Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void StateMachineRunsLoadUpdateUnloadInOrderAcrossAStateChange()
	{
		var l_Calls = new List<string>();
		var l_SM = new StateMachine();
		l_SM.AddState(0);
		l_SM.AddState(1);
		l_SM.AddCallback(0, StateMachine.CallbackType.LOAD, () => l_Calls.Add("load0"));
		l_SM.AddCallback(0, StateMachine.CallbackType.UPDATE, () => l_Calls.Add("update0"));
		l_SM.AddCallback(0, StateMachine.CallbackType.UNLOAD, () => l_Calls.Add("unload0"));
		l_SM.AddCallback(1, StateMachine.CallbackType.LOAD, () => l_Calls.Add("load1"));
		l_SM.SetState(0);
		l_SM.OnUpdate();
		l_SM.SetState(1);
		l_SM.OnUpdate();
		// UNLOAD of state 0 runs before LOAD of state 1. State 1 has no UPDATE callback, so
		// nothing follows load1.
		Assert.Equal(new[] { "load0", "update0", "unload0", "load1" }, l_Calls);
		Assert.Equal(1, (int)l_SM.CurrentState);
	}

	// ForceSetState changes at once; a SetState made inside LOAD waits for the next tick (BaseWindow's Intro -> Idle rests on it).
	[Fact]
	public void StateMachineForceSetStateIsImmediateAndSetStateInsideLoadWaitsForTheNextTick()
	{
		var l_SM = new StateMachine();
		l_SM.AddState(0);
		l_SM.AddState(1);
		// The LOAD callback asks to change state while the state machine is still entering state
		// 0.
		l_SM.AddCallback(0, StateMachine.CallbackType.LOAD, () => l_SM.SetState(1));
		l_SM.ForceSetState(0);
		// Right after ForceSetState the state is 0 even though LOAD asked for 1; the request only
		// takes effect on the next OnLateUpdate.
		Assert.Equal(0, l_SM.CurrentState);
		l_SM.OnLateUpdate();
		Assert.Equal(1, l_SM.CurrentState);
	}

	// As AsyncSceneManager.OnUpdateTimeout does, the listener unregisters itself while being dispatched.
	[Fact]
	public void UpdateManagerCallsAListenerEachFrameUntilItIsUnregistered()
	{
		NewWorld();
		new GameObject("ApplicationManager").AddComponent<UpdateManager>();
		int l_Calls = 0;
		Action l_Listener = null;
		// The listener removes itself on its third call, so five steps give exactly 3 calls;
		// removing it during dispatch must not break the loop.
		l_Listener = () => { if (++l_Calls == 3) UpdateManager.Instance.UnregisterListener(l_Listener); };
		UpdateManager.Instance.RegisterListener(l_Listener);
		for (int i = 0; i < 5; i++)
			Host.Step();
		Assert.Equal(3, l_Calls);
	}

	[Fact]
	public void CallbackQueueManagerSpreadsQueuedCallbacksOverFrames()
	{
		NewWorld();
		var l_Go = new GameObject("ApplicationManager");
		l_Go.AddComponent<UpdateManager>();
		var l_Queue = l_Go.AddComponent<CallbackQueueManager>();
		// Two callbacks per frame over five queued callbacks gives running totals of 2, 4 and 5
		// after three steps.
		l_Queue.m_CallbackPerFrame = 2;
		var l_Ran = new List<int>();
		for (int i = 0; i < 5; i++)
		{
			// Each closure gets its own copy of i, so the callbacks add 0 to 4 rather than all
			// adding the final value.
			int l_Value = i;
			l_Queue.RegisterCallback(() => l_Ran.Add(l_Value));
		}
		var l_Counts = new List<int>();
		for (int i = 0; i < 3; i++)
		{
			Host.Step();
			l_Counts.Add(l_Ran.Count);
		}
		Assert.Equal(new[] { 2, 4, 5 }, l_Counts);
		// Callbacks run in the order they were registered.
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, l_Ran);
	}

	// The value kinds the save files use (OperatorMenu, MissionManager, the header), through the save-file encoding.
	[Fact]
	public void SerializedValuesReadBackEqualThroughEncryptAndDecrypt()
	{
		var l_Plain = new MemoryStream();
		var l_Writer = new BinaryWriter(l_Plain);
		DravatroSerializer<uint>.Write(l_Writer, 0xDEADBEEF);
		DravatroSerializer<string>.Write(l_Writer, "Operator");
		DravatroSerializer<float>.Write(l_Writer, 1.5f);
		DravatroSerializer<int[]>.Write(l_Writer, new[] { 3, -1 });
		DravatroSerializer<List<bool>, bool>.Write(l_Writer, new List<bool> { true, false });
		DravatroSerializer<Dictionary<string, string>, string, string>.Write(l_Writer, new Dictionary<string, string> { { "k", "v" } });
		// The plain stream is rewound so that Encrypt reads from its first byte.
		l_Plain.Seek(0, SeekOrigin.Begin);
		var l_Encrypted = new MemoryStream();
		DataTransform.Encrypt(l_Plain, l_Encrypted);
		// The encrypted bytes must differ from the plain bytes, which shows the encoding actually
		// changes the data.
		Assert.NotEqual(l_Plain.ToArray(), l_Encrypted.ToArray());

		l_Encrypted.Seek(0, SeekOrigin.Begin);
		var l_Decrypted = new MemoryStream();
		DataTransform.Decrypt(l_Encrypted, l_Decrypted);
		var l_Reader = new BinaryReader(l_Decrypted);
		uint l_Tag = 0;
		string l_Id = null;
		float l_Float = 0;
		int[] l_Ints = null;
		var l_Bools = new List<bool>();
		var l_Dict = new Dictionary<string, string>();
		// Values must be read back in the same order and with the same serializer types as they
		// were written.
		DravatroSerializer<uint>.Read(l_Reader, ref l_Tag);
		DravatroSerializer<string>.Read(l_Reader, ref l_Id);
		DravatroSerializer<float>.Read(l_Reader, ref l_Float);
		DravatroSerializer<int[]>.Read(l_Reader, ref l_Ints);
		DravatroSerializer<List<bool>, bool>.Read(l_Reader, ref l_Bools);
		DravatroSerializer<Dictionary<string, string>, string, string>.Read(l_Reader, ref l_Dict);
		Assert.Equal(0xDEADBEEF, l_Tag);
		Assert.Equal("Operator", l_Id);
		Assert.Equal(1.5f, l_Float);
		Assert.Equal(new[] { 3, -1 }, l_Ints);
		Assert.Equal(new List<bool> { true, false }, l_Bools);
		Assert.Equal("v", l_Dict["k"]);
	}
}
