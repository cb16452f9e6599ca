using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One scene a test, built by the start's Scene and driven as the start drives it.</summary>
public class GameTest : IDisposable
{
	protected Scene Scene;
	protected Main Main => Scene.Main;
	protected GameServer Server;
	protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
	bool realTime;
	Stopwatch clock;

	/// <summary>Starts the game as a new launch would, with Main's static fields as they begin.</summary>
	protected void Start(int port = 0)
	{
		Main.FirstLoad = false;
		Main.derpynation = Main.ChatInt = Main.CharacterID = Main.ServerNumber = 0;
		Main.HP = 100;
		Main.ChatText = "";
		Main.PermaColor1 = Main.PermaColor2 = -1;
		Networker.Connected = Networker.synReceived = false;
		UIRotate.ScopedIn = false;
		JoyStick.InputAxis = Vector2.zero;
		Scene = new Scene("127.0.0.1", port == 0 ? FreePort() : port, Data);
		clock = Stopwatch.StartNew();
		Run(0.1f);
	}

	public void Dispose()
	{
		Server?.Dispose();
		if (Directory.Exists(Data))
			Directory.Delete(Data, true);
	}

	protected static int FreePort()
	{
		using UdpClient u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		return ((IPEndPoint)u.Client.LocalEndPoint).Port;
	}

	protected void Offline()
	{
		Start();
		Play("wait 0.6", "press OnOffline", "wait 0.1");
	}

	protected void Online(float roundSeconds = 300)
	{
		Server = new GameServer(0, roundSeconds);
		new Thread(Server.Run) { IsBackground = true }.Start();
		realTime = true;
		Start(Server.Port);
		Play("wait 0.3", "press OnServerPressed 0", "press FinalizeSpawn", "wait 0.5");
	}

	protected void Play(params string[] lines)
	{
		foreach (string line in lines)
			Run(Scene.Do(line));
	}

	/// <summary>What the game prints while it plays the lines.</summary>
	protected string Printed(params string[] lines)
	{
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		Play(lines);
		Console.SetOut(console);
		return output.ToString();
	}

	protected void Buy(int category, int item)
	{
		Main.Money = 100000;
		Play("press OpenShop", "press OnShopCategory " + category, "press OnShopNext " + item, "press OnShopBuy", "wait 0.1");
	}

	protected void Say(string text) => Play("press EnterChat", "type " + text, "wait 0.1");

	protected void Run(float seconds)
	{
		for (float t = 0; t < seconds - 0.001f; t += Host.FixedStep)
		{
			Host.Frame(Host.FixedStep);
			// Online, game time keeps in step with the clock, as the start's loop does.
			if (realTime && Time.time > clock.Elapsed.TotalSeconds)
				Thread.Sleep(TimeSpan.FromSeconds(Time.time - clock.Elapsed.TotalSeconds));
		}
	}

	protected static void Near(Vector3 expected, Vector3 actual, float within = 0.05f) =>
		Assert.True(Vector3.Distance(expected, actual) < within, $"{actual} is not near {expected}");

	/// <summary>The other player: a second client on the game server.</summary>
	protected class Peer : IDisposable
	{
		readonly UdpClient udp = new UdpClient();

		public Peer(int port, string name)
		{
			udp.Connect("127.0.0.1", port);
			udp.Client.ReceiveTimeout = 2000;
			Send("join;0;" + name + ";1");
		}

		public void Send(string message) => udp.Send(Encoding.UTF8.GetBytes(message));

		/// <summary>The next message that starts with the prefix.</summary>
		public string Receive(string prefix)
		{
			IPEndPoint from = null;
			for (;;)
			{
				string m = Encoding.UTF8.GetString(udp.Receive(ref from));
				if (m.StartsWith(prefix))
					return m;
			}
		}

		public void Dispose() => udp.Dispose();
	}
}
