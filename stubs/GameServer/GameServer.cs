// Stands in for the game's UDP server: a plain stand-in, not the real server.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class GameServer : IDisposable
{
	const int ServerCount = 2;
	const float ChatRange = 100;
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	class Player
	{
		public IPEndPoint Address;
		public int Server;
		public string Name, Character;
		public float X, Y, Z, RotationY;
		public int Derpynation;
		public int? ChatInt;
	}

	readonly Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
	readonly List<Player> players = new List<Player>(); // in join order
	readonly int[] joinedRace = new int[ServerCount];
	readonly float roundSeconds;
	readonly Stopwatch clock = Stopwatch.StartNew();
	float nextRound;
	volatile bool disposed;

	public int Port { get; }

	public GameServer(int port, float roundSeconds = 300)
	{
		this.roundSeconds = roundSeconds;
		nextRound = roundSeconds;
		socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
		socket.ReceiveTimeout = 100;
		Port = ((IPEndPoint)socket.LocalEndPoint).Port;
	}

	public void Run()
	{
		byte[] buffer = new byte[65536];
		while (!disposed)
		{
			try
			{
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int n = socket.ReceiveFrom(buffer, ref from);
				Handle((IPEndPoint)from, Encoding.UTF8.GetString(buffer, 0, n));
			}
			catch (SocketException) { } // timeout, or a client that has gone
			catch (ObjectDisposedException) { return; }
			catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException) { }
			while (!disposed && clock.Elapsed.TotalSeconds >= nextRound)
			{
				StartRound();
				nextRound += roundSeconds;
			}
		}
	}

	public void Dispose()
	{
		disposed = true;
		socket.Close();
	}

	void Handle(IPEndPoint from, string message)
	{
		string[] f = message.Split(';');
		Player p = players.Find(q => q.Address.Equals(from));
		switch (f[0])
		{
		case "syn":
			Send(from, "syn;" + Count(0, null) + ";" + Count(1, null));
			break;
		case "join":
			int server = int.Parse(f[1], Inv);
			if (server < 0 || server >= ServerCount)
				return;
			string name = f[2], character = f[3];
			players.RemoveAll(q => q.Address.Equals(from));
			players.Add(new Player { Address = from, Server = server, Name = name, Character = character });
			Send(from, "welcome");
			break;
		case "state":
			if (p == null)
				return;
			f = message.Split(';', 8); // chat text may contain ';'
			float x = float.Parse(f[1], Inv), y = float.Parse(f[2], Inv), z = float.Parse(f[3], Inv);
			float rotationY = float.Parse(f[4], Inv);
			int derpynation = int.Parse(f[5], Inv), chatInt = int.Parse(f[6], Inv);
			string chatText = f[7];
			p.X = x; p.Y = y; p.Z = z; p.RotationY = rotationY; p.Derpynation = derpynation;
			if (chatInt != p.ChatInt && chatText != "")
			{
				p.ChatInt = chatInt;
				foreach (Player o in players)
					if (o != p && o.Server == p.Server && Distance(o, p) <= ChatRange)
						Send(o.Address, "chat;" + p.Name + ";" + chatText);
			}
			StringBuilder others = new StringBuilder("others");
			foreach (Player o in players)
				if (o != p && o.Server == p.Server)
					others.Append(';').Append(o.Name).Append(';').Append(o.Character)
						.Append(';').Append(o.X.ToString(Inv)).Append(';').Append(o.Y.ToString(Inv))
						.Append(';').Append(o.Z.ToString(Inv)).Append(';').Append(o.RotationY.ToString(Inv));
			Send(from, others.ToString());
			int nextMiniGames = (int)Math.Ceiling(nextRound - clock.Elapsed.TotalSeconds);
			Send(from, string.Join(";", "games", nextMiniGames.ToString(Inv), Count(p.Server, 1), Count(p.Server, 2),
				joinedRace[p.Server].ToString(Inv), Count(p.Server, 3)));
			break;
		case "hit":
			if (p == null)
				return;
			string damage = f[2];
			Player target = players.Find(q => q.Server == p.Server && q.Name == f[1]);
			if (target != null)
				Send(target.Address, "hit;" + damage);
			break;
		case "leave":
			players.RemoveAll(q => q.Address.Equals(from));
			break;
		}
	}

	void StartRound()
	{
		for (int server = 0; server < ServerCount; server++)
			for (int game = 1; game <= 3; game++)
			{
				int index = 0;
				foreach (Player p in players)
					if (p.Server == server && p.Derpynation == -game)
					{
						Send(p.Address, "start;" + game.ToString(Inv) + ";" + index.ToString(Inv));
						p.Derpynation = game;
						index++;
					}
				if (game == 3)
					joinedRace[server] = index;
			}
	}

	// Players on a server, optionally only those with the given derpynation.
	string Count(int server, int? derpynation)
	{
		int n = 0;
		foreach (Player p in players)
			if (p.Server == server && (derpynation == null || p.Derpynation == derpynation))
				n++;
		return n.ToString(Inv);
	}

	static double Distance(Player a, Player b)
	{
		double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
		return Math.Sqrt(dx * dx + dy * dy + dz * dz);
	}

	void Send(IPEndPoint to, string message)
	{
		try
		{
			socket.SendTo(Encoding.UTF8.GetBytes(message), to);
		}
		catch (SocketException) { }
	}

	static void Main(string[] args)
	{
		int port = int.Parse(args[0], CultureInfo.InvariantCulture);
		float roundSeconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 300;
		using GameServer server = new GameServer(port, roundSeconds);
		Console.WriteLine("game server stand-in on 127.0.0.1:" + server.Port + ", rounds every "
			+ roundSeconds.ToString(CultureInfo.InvariantCulture) + " s");
		server.Run();
	}
}
