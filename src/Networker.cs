/*
 * Talks to the game server in UDP text datagrams and applies the replies to Main. Send creates the
 * UdpClient on first use, so nothing can arrive until ReceiveUDP, ConnectToServer or another send
 * has run. Update drains waiting datagrams into Receive, which updates Main's labels, the static
 * counters and copies of other players. Once welcomed, it reports the player's or car's place
 * about ten times a second. Awake stores Main in the static mMain, which Player uses to report
 * hits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's network client: UDP text messages to the game server at Host:Port, fields
/// separated by ';'.
/// </summary>
public class Networker : MonoBehaviour
{
	public static Main mMain;
	public static bool Connected;
	public static bool synReceived;
	public static int peebsinderp;
	public static int peebsinfallout;
	public static int peebsjoinedrace;
	public static int peebsinrace;

	public string Host = "127.0.0.1";
	public int Port = 7777;

	UdpClient udp;
	float lastState;
	/// <summary>
	/// Maps each other player's name, as the server sends it, to that player's character copy.
	/// </summary>
	Dictionary<string, Transform> Others = new Dictionary<string, Transform> ();

	void Awake ()
	{
		mMain = GetComponent<Main> ();
	}

	void Send (string message)
	{
		byte[] b = Encoding.UTF8.GetBytes (message);
		try {
			if (udp == null)
				udp = new UdpClient (Host, Port);
			udp.Send (b, b.Length);
		} catch (SocketException) {
			// With no server the port-unreachable answer is dropped: nothing arrives.
		}
	}

	public void ReceiveUDP ()
	{
		Send ("syn");
	}

	public void ConnectToServer ()
	{
		Send ("join;" + Main.ServerNumber + ";" + Main.PlayerName + ";" + Main.CharacterID);
	}

	public void DisconnectFromGame ()
	{
		Send ("leave");
		Connected = false;
		foreach (Transform t in Others.Values)
			Destroy (t.gameObject);
		Others.Clear ();
	}

	/// <summary>
	/// A shot that hit another player's character is sent to that player.
	/// </summary>
	public void Shot (Transform target, int damage)
	{
		// Player.Shoot passes the transform its ray hit. Only a transform in Others sends a hit,
		// named after that player.
		foreach (KeyValuePair<string, Transform> o in Others)
			if (o.Value == target)
				Send ("hit;" + o.Key + ";" + damage);
	}

	void Update ()
	{
		try {
			while (udp != null && udp.Available > 0) {
				IPEndPoint from = null;
				Receive (Encoding.UTF8.GetString (udp.Receive (ref from)).Split (';'));
			}
		} catch (SocketException) {
		}
		if (Connected && Time.time - lastState > 0.1f) {
			lastState = Time.time;
			Transform t = mMain.inCar ? mMain.mCar.transform : Main.mPlayer.transform;
			Send (FormattableString.Invariant ($"state;{t.position.x};{t.position.y};{t.position.z};{t.eulerAngles.y};{Main.derpynation};{Main.ChatInt};{Main.ChatText}"));
		}
	}

	static float F (string s)
	{
		return float.Parse (s, CultureInfo.InvariantCulture);
	}

	void Receive (string[] m)
	{
		switch (m [0]) {
		case "syn":
			synReceived = true;
			int all = 0;
			// The loop stops at the number of server entries. For example, "syn;3;4" sets the
			// entries to 3 and 4 and AllPlayers to 7.
			for (int i = 1; i < m.Length && i <= mMain.Servers.Length; i++) {
				all += int.Parse (m [i]);
				mMain.Servers [i - 1].transform.GetChild (0).GetComponent<Text> ().text = m [i];
			}
			mMain.AllPlayers.text = all.ToString ();
			// Realtime seconds since Main.synTime, times 1000: 0.042 s shows as "42ms".
			mMain.Ping.text = (int)((Time.realtimeSinceStartup - Main.synTime) * 1000) + "ms";
			break;
		case "welcome":
			Connected = true;
			break;
		case "others":
			// Name, character, x, y, z and rotation y of each other player on the server.
			HashSet<string> here = new HashSet<string> ();
			// Fields come in groups of six. The i + 5 < m.Length test drops an incomplete group at
			// the end.
			for (int i = 1; i + 5 < m.Length; i += 6) {
				here.Add (m [i]);
				Transform t;
				if (!Others.TryGetValue (m [i], out t)) {
					t = Instantiate (mMain.Characters [int.Parse (m [i + 1])]);
					t.name = m [i];
					// Copies are made from the Characters template at that index. Player is off
					// and the body kinematic, so only these messages move them.
					t.GetComponent<Player> ().enabled = false;
					t.GetComponent<Rigidbody> ().isKinematic = true;
					Others [m [i]] = t;
				}
				t.position = new Vector3 (F (m [i + 2]), F (m [i + 3]), F (m [i + 4]));
				t.eulerAngles = new Vector3 (0, F (m [i + 5]), 0);
			}
			// Keys are copied first, because removing from the dictionary while enumerating it
			// would throw.
			foreach (string gone in new List<string> (Others.Keys))
				if (!here.Contains (gone)) {
					Destroy (Others [gone].gameObject);
					Others.Remove (gone);
				}
			// The count adds one for this player.
			mMain.PlayerCount.text = (here.Count + 1).ToString ();
			break;
		case "chat":
			mMain.EnterMessage (m [1], m [2]);
			break;
		case "games":
			Main.nextMiniGames = int.Parse (m [1]);
			peebsinfallout = int.Parse (m [2]);
			peebsinderp = int.Parse (m [3]);
			peebsjoinedrace = int.Parse (m [4]);
			peebsinrace = int.Parse (m [5]);
			break;
		case "start":
			if (m [1] == "1")
				mMain.JoinFallout ();
			else if (m [1] == "2")
				mMain.JoinDerpy (int.Parse (m [2]));
			else
				mMain.JoinRigpy (int.Parse (m [2]));
			break;
		case "hit":
			Main.Hit (int.Parse (m [1]));
			break;
		}
	}
}
