/*
 * Each fact launches the game through GameTest in one of three ways: Start alone, Offline (Start,
 * then the offline button), or Online, which runs a real GameServer on a background thread. It
 * then drives the game with scripted lines such as press, wait, stick, type and key, and checks
 * the public state of Main, Networker, Host and the scene. Online runs keep game time in step with
 * the wall clock, so their waits take real time. Peer adds a second UDP client that sends and
 * reads raw state, chat and hit messages. Some tests call Start again partway through, over the
 * same Data folder, to check what the saved prefs bring back at the next launch.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of JOBS.md, in its order.</summary>
public class JobTests : GameTest
{
	[Fact]
	public void StartMakesColoursGreetsNamesLoadsAndSendsSyn()
	{
		using UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		// The test's own UdpClient plays the server on a free loopback port, so the game's first
		// datagram can be read directly; no ReceiveTimeout is set, so Receive blocks for as long
		// as the game sends nothing.
		Start(((IPEndPoint)server.Client.LocalEndPoint).Port);
		IPEndPoint from = null;
		Assert.Equal("syn", Encoding.UTF8.GetString(server.Receive(ref from)));
		// The picker's children must be in the same order as mColors, one swatch per colour.
		for (int i = 0; i < Main.mColors.Length; i++)
			Assert.Equal(Main.mColors[i], Main.ColorPicker.transform.GetChild(i).GetComponent<Image>().color);
		Assert.Contains("Click on the chat box", Main.Chat[0]);
		Assert.Contains("Type /help", Main.Chat[1]);
		Assert.Matches("^Player[0-9]{3,4}$", Main.PlayerName);
		Assert.Equal(Main.PlayerName, Main.bane.text);

		// The saved name is expected back as only "Bob", so the colon and everything after it are
		// dropped when the name is loaded.
		PlayerPrefs.SetString("PlayerName", "Bob:Shit");
		PlayerPrefs.SetInt("Money", 1234);
		PlayerPrefs.SetInt("AA", 1);
		PlayerPrefs.Save();
		Start();
		Assert.Equal("Bob", Main.bane.text);
		Assert.Equal(1234, Main.Money);
		Assert.Equal("On", Main.GraphicsOn.text);
	}

	[Fact]
	public void ServerListShowsPingAndCounts()
	{
		Online();
		// After escape the player has left the server, so both counts are expected to read "0";
		// Retry refreshes the list so that a ping is shown.
		Play("key escape", "wait 0.1", "press Retry", "wait 0.3");
		Assert.Matches("^[0-9]+ms$", Main.Ping.text);
		Assert.Equal("0", Main.AllPlayers.text);
		Assert.Equal("0", Main.Servers[1].transform.GetChild(0).GetComponent<Text>().text);
		Play("press OnServerPressed 1");
		Assert.True(Main.Choose.activeSelf);
		Assert.Equal(1, Main.ServerNumber);
	}

	[Fact]
	public void ChooseCharacterSwapsWithinTheList()
	{
		Start();
		// No server listens on the port Start picked, so no reply arrives; synReceived is set by
		// hand so the server buttons act anyway.
		Networker.synReceived = true;
		Play("press OnServerPressed 0", "wait 0.1");
		Near(Main.ChoosePoint.transform.position, Main.mPlayer.transform.position);
		// The character stays inside the list rather than wrapping: a step down gives Character0,
		// and two steps up end at Character1.
		Play("press ChooseDir -1", "wait 0.1");
		Assert.Equal("Character0(Clone)", Main.mPlayer.name);
		Player first = Main.mPlayer;
		Play("press ChooseDir 1", "wait 0.1", "press ChooseDir 1", "wait 0.1");
		Assert.Equal("Character1(Clone)", Main.mPlayer.name);
		// Each swap destroys the old player object, and a destroyed object tests false.
		Assert.False(first);
	}

	[Fact]
	public void PlayOnlineConnectsAndSpawns()
	{
		Online();
		Assert.True(Networker.Connected);
		Assert.Contains(Main.SpawnPoints, p => Vector3.Distance(p.position, Main.mPlayer.transform.position) < 0.1f);
		Assert.Equal(10000, Main.Money);
	}

	[Fact]
	public void PlayOfflineSpawnsWithNoServerAndGivesTheDailyMoney()
	{
		Start();
		Start();
		// Day % 28 + 1 never equals today's day, so the daily money is due: day 5 gives 6, and day
		// 28 gives 1.
		PlayerPrefs.SetInt("LastDay", DateTime.Today.Day % 28 + 1);
		Play("press OnOffline", "wait 0.1");
		Assert.False(Networker.Connected);
		Assert.True(Main.GameInterface.activeSelf);
		Assert.Contains(Main.SpawnPoints, p => Vector3.Distance(p.position, Main.mPlayer.transform.position) < 0.1f);
		Assert.Equal(5000, Main.Money);
	}

	[Fact]
	public void ChangeNameFiltersShowsAndSaves()
	{
		Start();
		// CancelInput throws away the typed text, so the name is unchanged.
		Play("press InputField", "type Zed", "press CancelInput");
		Assert.NotEqual("Zed", Main.PlayerName);
		// In C# the input is Al;fuck\ex:Mom, and the test expects Alex: the semicolon, the
		// filtered word and the backslash are removed, and so is everything from the colon on.
		Play("press InputField", "type Al;fuck\\ex:Mom", "press OnNameChange");
		Assert.Equal("Alex", Main.bane.text);
		Assert.True(Main.Menu.activeSelf);
		Start();
		Assert.Equal("Alex", Main.PlayerName);
	}

	[Fact]
	public void SettingsChangeAndAreLoadedAtTheNextStart()
	{
		Start();
		// The slider is set to 10, yet the applied shadow distance is expected to be 15. After the
		// restart, the slider still reads 10.
		Play("press OnSettings", "press GOnAA", "press GOnShadowQuality", "press GOnVis", "set Shadow 10", "press GOnShadowDistance", "press Back");
		Assert.Equal(("On", "Mid", "Low"), (Main.GraphicsOn.text, Main.ShadowOn.text, Main.LODONTEXT.text));
		Assert.Equal((2, ShadowResolution.Medium, 15f), (QualitySettings.antiAliasing, QualitySettings.shadowResolution, QualitySettings.shadowDistance));
		Assert.Equal(LightShadows.Hard, UnityEngine.Object.FindObjectOfType<Light>().shadows);
		Start();
		Assert.Equal(("On", "Mid", "Low", 10f), (Main.GraphicsOn.text, Main.ShadowOn.text, Main.LODONTEXT.text, Main.Shadow.value));
	}

	[Fact]
	public void BackKeyClosesLeavesAndQuits()
	{
		// Each escape closes one layer, in this order: scope, then shop, then the game itself
		// (which destroys the player), then settings. Only an escape from the bare menu asks the
		// host to quit.
		Offline();
		Say("/runsniper");
		Play("press Scope", "key escape", "wait 0.1");
		Assert.False(Main.ScopeCam.activeSelf);
		Play("press OpenShop", "key escape", "wait 0.1");
		Assert.False(Main.ShopMenu.activeSelf);
		Play("key escape", "wait 0.1");
		Assert.True(Main.Menu.activeSelf);
		Assert.False(Main.mPlayer);
		Play("press OnSettings", "key escape", "wait 0.1");
		Assert.False(Main.Settings.activeSelf);
		Assert.False(Host.QuitRequested);
		Play("key escape", "wait 0.1");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void WalkLookAndRespawnBelowZero()
	{
		Offline();
		Vector3 start = Main.mPlayer.transform.position;
		// The stick is pushed straight up and then released; the player should move more than 2
		// along z with almost no sideways drift. The camera should stay within 3 of the player,
		// behind it on z.
		Play("stick 0 110", "wait 1", "stick");
		Vector3 walked = Main.mPlayer.transform.position - start;
		Assert.True(walked.z > 2 && Math.Abs(walked.x) < 0.1f, walked.ToString());
		Assert.True(Vector3.Distance(Main.transform.position, Main.mPlayer.transform.position) < 3);
		Assert.True(Main.transform.position.z < Main.mPlayer.transform.position.z);
		Vector3 view = Main.transform.forward;
		Play("look 40 0", "wait 0.1");
		Assert.True(Vector3.Angle(view, Main.transform.forward) > 10);
		// Dropping the player below y 0 sends it back to one of the spawn points within one 0.1 s
		// wait.
		Main.mPlayer.transform.position = new Vector3(0, -1, 0);
		Play("wait 0.1");
		Assert.Contains(Main.SpawnPoints, p => Vector3.Distance(p.position, Main.mPlayer.transform.position) < 0.1f);
	}

	float JumpPeak()
	{
		// The peak starts at 0, so a jump that never rises above 0 returns 0.
		float peak = 0;
		Play("press Jump");
		// The step sits in the loop's increment, so the first sample is read before any step runs;
		// 100 samples follow the press.
		for (int i = 0; i < 100; i++, Run(Host.FixedStep))
			peak = Math.Max(peak, Main.mPlayer.transform.position.y);
		return peak;
	}

	[Fact]
	public void JumpAndSuperJump()
	{
		Offline();
		Play("wait 0.5");
		float low = JumpPeak();
		Say("/jump");
		float high = JumpPeak();
		Assert.True(low > 0.3f);
		// The /jump command should make the jump peak roughly three times as high.
		Assert.InRange(high / low, 2.5f, 3.5f);
	}

	[Fact]
	public void FlipBringsACarAndEntersAndLeavesIt()
	{
		Offline();
		// With no car yet, Flip brings Car0 and puts the player into it. The follow camera then
		// targets the car with a distance of 2, against 1.52 on foot.
		Play("press Flip", "wait 0.5");
		Assert.Equal("Car0(Clone)", Main.mCar.name);
		Assert.True(Main.inCar && Main.CarControlls.activeSelf && !Main.mPlayer.gameObject.activeSelf);
		Assert.Equal((Main.mCar.transform, 2f), (Main.mFollow.Target, Main.mFollow.MaxMaxDistance));
		// The car is tipped onto its side at 100 degrees roll, and a second Flip must set it
		// upright to within one degree.
		Main.mCar.transform.eulerAngles = new Vector3(0, 30, 100);
		Play("press Flip");
		Assert.True(Vector3.Angle(Vector3.up, Main.mCar.transform.up) < 1);
		Play("press EnterVehicle");
		Assert.True(!Main.inCar && Main.FootControlls.activeSelf && Main.mPlayer.gameObject.activeSelf);
		Assert.Equal((Main.mPlayer.transform, 1.52f), (Main.mFollow.Target, Main.mFollow.MaxMaxDistance));
	}

	[Fact]
	public void DriveRollsSteersBrakesWithSkidsAndFallsOut()
	{
		Offline();
		// A slider value of 0.944 applied by OnSlider acts as the throttle. After 2 s every wheel
		// should report ground contact.
		Play("press Flip", "wait 0.5", "set slider 0.944", "press OnSlider", "wait 2");
		Vehicle car = Main.mCar;
		Assert.True(car.mCar.WheelStatus.All(w => w));
		Assert.True(car.mRigidbody.velocity.z > 4);
		// Full input on both axes turns the car to the right, giving a yaw between 20 and 180
		// degrees after one second.
		Play("press mInputY 1", "press mInputX 1", "wait 1", "press mInputX 0");
		Assert.True(car.transform.eulerAngles.y > 20 && car.transform.eulerAngles.y < 180);
		Host.Sounds.Clear();
		// Pulling the slider back to 0 at speed should play the drift sound and lay a skid mark
		// with some intensity.
		Play("set slider 0", "press OnSlider", "wait 0.3");
		Assert.Contains("drift", Host.Sounds);
		Assert.True(UnityEngine.Object.FindObjectOfType<Skidmarks>().Marks[0].Intensity > 0);
		// Releasing the slider returns it to exactly 0.279, and the car comes almost to a stop.
		Play("press SliderDisabled", "wait 2");
		Assert.Equal(0.279f, Main.slider.value);
		Assert.True(car.mRigidbody.velocity.magnitude < 0.5f);
		// A car that falls below ground is removed, and the player is back on foot.
		car.transform.position = new Vector3(0, -1, 0);
		Play("wait 0.1");
		Assert.False(Main.mCar || Main.inCar);
		Assert.True(Main.mPlayer.gameObject.activeSelf);
	}

	[Fact]
	public void BikeCarriesTheRiderOnTheSeat()
	{
		Offline();
		// Buy sets the money to 100000 first. Category 1, item 1 is the second bike.
		Buy(1, 1);
		Assert.Equal(("Bike1(Clone)", Vehicle.VehicleType.Bike), (Main.mCar.name, Main.mCar.vehicle));
		Play("set slider 0.944", "press OnSlider", "wait 2");
		Assert.True(Main.mCar.transform.position.z > 2);
		// The rider is carried along and kept on the bike's seat while it drives.
		Near(Main.mCar.GetComponent<Bike>().Seat.position, Main.mPlayer.transform.position);
	}

	[Fact]
	public void PlaneFliesOnThrottleAndStick()
	{
		Offline();
		Buy(2, 0);
		Assert.True(Main.PlaneControlls.activeSelf && Main.JoyBack.activeSelf && !Main.CarControlls.activeSelf);
		// The test holds the throttle for 3 s, then glides for 2; it expects a forward speed above
		// 15 and a height above 1.
		Play("press OnA 1", "wait 3", "press OnA 0", "wait 2");
		Assert.True(Main.mCar.mRigidbody.velocity.z > 15);
		Assert.True(Main.mCar.transform.position.y > 1);
		// Pulling the stick back raises the nose.
		Play("stick 0 -110", "wait 0.5");
		Assert.True(Main.mCar.transform.forward.y > 0.2f);
	}

	[Fact]
	public void CrashSparksAndKnocksPropsOverForAMinute()
	{
		Offline();
		Play("press Flip", "wait 0.5");
		Vehicle car = Main.mCar;
		// The car is placed so that, at 8 m/s, it crashes within half a second, which brings a
		// crash sound and a spark. The spark is gone 1.5 s later.
		car.transform.position = new Vector3(0, 0.3f, 58.5f);
		car.mRigidbody.velocity = new Vector3(0, 0, 8);
		Host.Sounds.Clear();
		Play("wait 0.5");
		Assert.Contains("crash", Host.Sounds);
		Assert.NotNull(GameObject.Find("Spark(Clone)"));
		Play("wait 1.5");
		Assert.Null(GameObject.Find("Spark(Clone)"));
		Fallout prop = Scene.Props[0];
		Vector3 place = prop.transform.position;
		// The car starts 2 behind the prop and 0.2 below it, driving into it at 5 m/s. The prop
		// turns physical, and after a minute it is kinematic again, back near where it stood.
		car.transform.position = place + new Vector3(0, -0.2f, -2);
		car.mRigidbody.velocity = new Vector3(0, 0, 5);
		Play("wait 1");
		Assert.False(prop.GetComponent<Rigidbody>().isKinematic);
		Play("wait 60");
		Assert.True(prop.GetComponent<Rigidbody>().isKinematic);
		Near(place, prop.transform.position);
	}

	[Fact]
	public void RampsThrowVehiclesBikesHalfAndPlayers()
	{
		Offline();
		Vector3 ramp = Scene.Ramp.transform.position;
		// A player set on the ramp is thrown upward at more than 4 within 0.04 s.
		Main.mPlayer.transform.position = ramp;
		Play("wait 0.04");
		Assert.True(Main.mPlayer.mRigidbody.velocity.y > 4);
		float[] rise = new float[2];
		// The loop runs first with a car (i 0), then with a bike (i 1). Each starts 3 before the
		// ramp at 20 m/s, and the vertical speed is read 0.2 s later.
		for (int i = 0; i < 2; i++)
		{
			Buy(i, 0);
			Main.mCar.transform.position = ramp + new Vector3(0, 0, -3);
			Main.mCar.mRigidbody.velocity = new Vector3(0, 0, 20);
			Play("wait 0.2");
			rise[i] = Main.mCar.mRigidbody.velocity.y;
		}
		// The bike should get about half the car's lift. The ramp also slows the bike to below 12
		// along z.
		Assert.InRange(rise[1] / rise[0], 0.35f, 0.65f);
		Assert.True(Main.mCar.mRigidbody.velocity.z < 12);
	}

	[Fact]
	public void ShopTurnsItemsShowsPricesColoursAndReward()
	{
		Offline();
		Play("press OpenShop", "wait 0.1");
		Transform item = Main.CarHolder.GetChild(0);
		Quaternion before = item.rotation;
		Play("wait 1");
		// The shop's display model keeps turning, by more than 10 degrees in one second.
		Assert.True(Vector3.Angle(before * Vector3.forward, item.forward) > 10);
		Assert.Equal("Price: 1000", Main.ShopPrice.text);
		Assert.True(Main.RewardButton.activeSelf);
		Play("press OnShopNext 1", "wait 0.1");
		// The second car shows one colour slot, and the third car shows two.
		Assert.Equal(("Price: 2000", true, false), (Main.ShopPrice.text, Main.mColor11.activeSelf, Main.mColor22.activeSelf));
		Play("press OnShopNext 1", "wait 0.1");
		Assert.True(Main.mColor11.activeSelf && Main.mColor22.activeSelf);
		Play("press OnShopCategory 1", "wait 0.1");
		Assert.Equal("Price: 3000", Main.ShopPrice.text);
		item = Main.BikeHolder.GetChild(0);
		Assert.NotNull(item.GetChild(0).GetComponent<BetterRotate>());
		Play("press CloseShop", "wait 0.1");
		Assert.True(Main.GameInterface.activeSelf && !Main.ShopMenu.activeSelf);
		// Closing the shop destroys the displayed model.
		Assert.False(item);
	}

	[Fact]
	public void ShopBuysAndPaintsAndKeepsTheColour()
	{
		Offline();
		Main.Money = 20000;
		// Car 2 costs 3000 (20000 down to 17000). Colour slot 1 gets swatch 2.
		Play("press OpenShop", "press OnShopNext 2", "press OnColorSelect 1", "press OnColorPick 2", "press OnShopBuy", "wait 0.1");
		Assert.Equal(17000, Main.Money);
		Assert.Equal(("Car2(Clone)", Main.mColors[2]), (Main.mCar.name, Main.mCar.mCar.mRenderer.material.color));
		UnityEngine.Object.Destroy(Main.mCar.gameObject);
		// After the bought car is destroyed, Flip brings back the same model and colour, so both
		// are remembered.
		Play("wait 0.1", "press Flip", "wait 0.1");
		Assert.Equal(("Car2(Clone)", Main.mColors[2]), (Main.mCar.name, Main.mCar.mCar.mRenderer.material.color));
		// The first weapon costs 2000, which takes the money from 17000 to 15000.
		Play("press OpenShop", "press OnShopCategory 3", "press OnShopBuy");
		Assert.Equal((15000, true, 0), (Main.Money, Main.mPlayer.hasWeapon, Main.mPlayer.WeaponID));
	}

	[Fact]
	public void RewardedAdAdds15000()
	{
		Offline();
		int before = Main.Money;
		// The ad stub reports Finished as soon as it is initialised, so the reward arrives without
		// any waiting.
		Play("press OpenShop", "press OnShopRewarded");
		Assert.Equal(before + 15000, Main.Money);
	}

	[Fact]
	public void AutoRifleFiresWhileHeldUntilEmpty()
	{
		Offline();
		Buy(3, 0);
		// Holding Scope fires the auto rifle, leaving between 45 and 55 rounds after one second.
		// The ammo text shows the count after two bars.
		Play("press Scope", "wait 1", "press StopScope");
		int left = Main.mPlayer.WeaponAmmo;
		Assert.InRange(left, 45, 55);
		Assert.Equal("||" + left, Main.Ammos[0].text);
		Play("wait 0.5");
		Assert.Equal(left, Main.mPlayer.WeaponAmmo);
		// Holding fire for 7 s empties the gun, which removes the weapon and hides the scope
		// button.
		Play("press Scope", "wait 7");
		Assert.False(Main.mPlayer.hasWeapon);
		Assert.False(Main.ScopeButton.activeSelf);
	}

	[Fact]
	public void SniperAimsWithTheStickAndHitsAnotherPlayer()
	{
		Online();
		using Peer bob = new Peer(Server.Port, "Bob");
		Say("/runsniper");
		Vector3 target = Main.DeathrunOP.position + new Vector3(0, 0, 10);
		// Invariant formatting writes decimal points whatever the culture. The target is 10 ahead
		// of the spot that /runsniper puts the player on.
		bob.Send(FormattableString.Invariant($"state;{target.x};{target.y};{target.z};0;0;0;"));
		Play("wait 0.3", "press Scope");
		Assert.True(Main.ScopeCam.activeSelf && UIRotate.ScopedIn);
		Vector3 aim = Main.ScopeCam.transform.forward;
		// While scoped in, the stick turns the scope camera rather than walking.
		Play("stick 110 0", "wait 0.5", "stick");
		Assert.True(Vector3.Angle(aim, Main.ScopeCam.transform.forward) > 3);
		// The scope is aimed half a unit above the target's feet.
		Main.ScopeCam.transform.forward = target + Vector3.up * 0.5f - Main.ScopeCam.transform.position;
		// The shot closes the scope and leaves 4 rounds. The server passes the hit on to Bob;
		// Peer's 2 s receive timeout makes the test fail if it never comes.
		Play("wait 0.05", "press Fire", "wait 0.1");
		Assert.False(Main.ScopeCam.activeSelf);
		Assert.Equal(4, Main.mPlayer.WeaponAmmo);
		Assert.Equal("hit;50", bob.Receive("hit"));
	}

	[Fact]
	public void ChatTogglesFiltersSendsAndShowsOthers()
	{
		Online();
		using Peer bob = new Peer(Server.Port, "Bob");
		bob.Send("state;0;0;0;0;0;0;");
		// OnChat toggles the chat box: the first press hides it and the second shows it.
		Play("press OnChat");
		Assert.False(Main.ChatBox.gameObject.activeSelf);
		Play("press OnChat");
		Assert.True(Main.ChatBox.gameObject.activeSelf);
		// "hi fuck;there" is expected to appear as "hi there", after the name's closing colour
		// tag, and to reach Bob as a chat message with the sender's name.
		Say("hi fuck;there");
		Assert.EndsWith(": </color>hi there", Main.ChatBox.text);
		Play("wait 0.2");
		Assert.Equal("chat;" + Main.PlayerName + ";hi there", bob.Receive("chat"));
		// A state message with a 1 in its sixth field carries the chat text "hello you", which is
		// shown under Bob's name.
		bob.Send("state;0;0;0;0;0;1;hello you");
		Play("wait 0.3");
		Assert.EndsWith("Bob: </color>hello you", Main.ChatBox.text);
	}

	[Fact]
	public void ChatCommandsGiveMoneySnowAndMove()
	{
		Offline();
		int money = Main.Money;
		// Each command is typed into chat: /freemoney adds 200, /snow shows the snow, and
		// /deathrun and /runsniper move the player, the latter also giving weapon 1.
		Say("/freemoney");
		Assert.Equal(money + 200, Main.Money);
		Say("/snow");
		Assert.True(Main.Snow.activeSelf);
		Say("/deathrun");
		Near(Main.Deathrun.position, Main.mPlayer.transform.position);
		Say("/runsniper");
		Near(Main.DeathrunOP.position, Main.mPlayer.transform.position);
		Assert.Equal((true, 1), (Main.mPlayer.hasWeapon, Main.mPlayer.WeaponID));
	}

	[Fact]
	public void AdminLinesPoliceAndKill()
	{
		Offline();
		Play("wait 5.1");
		int money = Main.Money;
		Host.Sounds.Clear();
		// The admin /police line adds 5000 and plays the police sound. The /kill line kills the
		// player it names.
		Say("adminactivated /police");
		Assert.Equal(money + 5000, Main.Money);
		Assert.Contains("police", Host.Sounds);
		Say("adminactivated /kill " + Main.PlayerName);
		Assert.True(Main.mPlayer.Dead);
	}

	[Fact]
	public void HitHurtsKillsAndRespawns()
	{
		Offline();
		Play("wait 5.1");
		Main.Hit(30);
		Play("wait 0.05");
		// The health bar fill is HP over 100: 30 damage gives 70 and a fill of 0.7.
		Assert.Equal((70f, 0.7f), (Main.HP, Main.Health.fillAmount));
		// 80 damage against 70 HP kills the player and hides the game interface. After 2.1 s the
		// player is back with 100 HP.
		Main.Hit(80);
		Assert.True(Main.mPlayer.Dead);
		Assert.False(Main.GameInterface.activeSelf);
		Play("wait 2.1");
		Assert.Equal(100, Main.HP);
		Assert.True(Main.GameInterface.activeSelf && !Main.mPlayer.Dead);
	}

	/// <summary>Runs the game until the round starts for the registered player.</summary>
	void AwaitRound()
	{
		// The loop polls in 0.1 s steps, up to 100 times (10 s), until derpynation changes. If it
		// never changes, the method returns quietly and the test's asserts fail.
		int registered = Main.derpynation;
		for (int i = 0; i < 100 && Main.derpynation == registered; i++)
			Run(0.1f);
	}

	[Fact]
	public void FalloutRoundDropsTilesAndPaysTheLastOne()
	{
		// Online(3) gives the server 3 s rounds. Registering sets derpynation to -1 until the
		// round starts.
		Online(3);
		Say("/fallout");
		Assert.Matches("You have been registered, next Fallout is in [1-9] seconds", Main.ChatBox.text);
		Assert.Equal(-1, Main.derpynation);
		AwaitRound();
		Assert.True(Main.mFallout.gameObject.activeSelf && Main.mPlayer.transform.position.y > 110);
		int money = Main.Money;
		// The player is alone in the round, so after the 3 s round it takes first place and 10000.
		Run(3);
		Assert.Contains("You won 1st place 10,000$", Main.ChatBox.text);
		Assert.Equal(money + 10000, Main.Money);
		Assert.False(Main.mFallout.gameObject.activeSelf);
	}

	[Fact]
	public void DerpyRoundPutsTheCarAtASpawnAndPaysWhenOut()
	{
		Online(3);
		Play("press Flip");
		Say("/derpy");
		AwaitRound();
		// Mode 2 is the derpy round. Falling below y -5 puts the car out, which ends the round and
		// pays out.
		Assert.Equal(2, Main.derpynation);
		Assert.True(Vector3.Distance(Main.DerpySpawns[0].transform.position, Main.mCar.transform.position) < 1);
		int money = Main.Money;
		Main.mCar.transform.position = new Vector3(0, -5, 0);
		Play("wait 0.1");
		Assert.Contains("You won 1st place", Main.ChatBox.text);
		Assert.Equal(money + 10000, Main.Money);
	}

	[Fact]
	public void RaceRoundOpensTheGateAndPaysAtTheFinish()
	{
		Online(5);
		Play("press Flip");
		Say("/race");
		AwaitRound();
		// Mode 3 is the race. The gate drops by more than 1 once its Delay has passed.
		Assert.Equal(3, Main.derpynation);
		Vector3 gate = Main.mRaceBlock.transform.position;
		Assert.True(Vector3.Distance(Main.RaceSpawns[0].transform.position, Main.mCar.transform.position) < 1);
		Run(Main.mRaceBlock.Delay + 0.1f);
		Assert.True(Main.mRaceBlock.transform.position.y < gate.y - 1);
		int money = Main.Money;
		// The car is put at the finish, moving on along z, and derpynation returns to 0 once the
		// race has paid out.
		Main.mCar.transform.position = new Vector3(103, 0.3f, -12);
		Main.mCar.mRigidbody.velocity = new Vector3(0, 0, 10);
		Play("wait 0.5");
		Assert.Contains("You won 1st place 10,000$", Main.ChatBox.text);
		Assert.Equal((money + 10000, 0), (Main.Money, Main.derpynation));
	}

	[Fact]
	public void MoneyCountsUpPaysEveryTwoMinutesAndIsSaved()
	{
		Offline();
		// The first 4 s let the money display settle. After AddMoney it counts up, so one second
		// later it shows a value partway there, and after three more seconds the full amount.
		Play("wait 4");
		int money = Main.Money;
		Main.AddMoney(1000);
		Play("wait 1");
		int shown = int.Parse(Main.Moneys[0].text.Substring(1));
		Assert.InRange(shown, money + 1, money + 999);
		Play("wait 3");
		Assert.Equal("$" + (money + 1000), Main.Moneys[0].text);
		Main.DecreaseMoney(300);
		// The 121 s wait covers one two-minute payment: +1000, −300, then +600 gives the expected
		// +1300. A fresh Start loads the same amount back.
		Play("wait 121");
		Assert.Equal(money + 1300, Main.Money);
		Start();
		Assert.Equal(money + 1300, Main.Money);
	}

	[Fact]
	public void LinksOpenTheirAddresses()
	{
		Start();
		// The opened addresses are written to the console, which Printed captures.
		string printed = Printed("press OnFollow", "press OnRate");
		Assert.Contains("OpenURL https://twitter.com/exampledev", printed);
		Assert.Contains("OpenURL market://details?id=com.example.freeroamcity", printed);
	}

	[Fact]
	public void ShareWritesThePngAndSendsTheIntent()
	{
		Start();
		string printed = Printed("press OnShare", "wait 0.1");
		string png = Path.Combine(Data, "FreeRoamCity", "Share.png");
		// A PNG file starts with the bytes 137, P, N, G.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(png).Take(4));
		// The Java stub logs each Call<T> on the object and returns that same object. A void Call
		// prints the object with its logged calls, which is why the intent's calls appear inside
		// brackets.
		Assert.Contains("startActivity(android.content.Intent[setAction(ACTION_SEND), putExtra(EXTRA_STREAM, android.net.Uri.parse(file://" + png, printed);
	}

	[Fact]
	public void ButtonsPlayTheirSounds()
	{
		Start();
		Host.Sounds.Clear();
		Play("press pressButton", "press OnCheckPoint", "press CarSwitched");
		// Each button handler records the name of its sound in order.
		Assert.Equal(new[] { "button", "checkpoint", "carswitch" }, Host.Sounds);
	}

	[Fact]
	public void FarObjectsAreHiddenAndNearOnesShown()
	{
		Offline();
		Play("wait 1.1");
		// Each check waits a little over a second before it reads the list. Only the first object
		// is near the spawn, and the other two are near (-20, 0, 160).
		Assert.Equal(new[] { true, false, false }, Scene.Lod.List.Select(t => t.gameObject.activeSelf));
		Main.mPlayer.transform.position = new Vector3(-20, 0, 160);
		Play("wait 1.1");
		Assert.Equal(new[] { false, true, true }, Scene.Lod.List.Select(t => t.gameObject.activeSelf));
	}

	[Fact]
	public void OthersOnTheServerAreShownWhereTheyAre()
	{
		Online();
		using Peer bob = new Peer(Server.Port, "Bob");
		// The state message places Bob at (5, 0, 7). Bob shows as an object under his name, and
		// the count of 2 includes the local player. Sending leave removes Bob.
		bob.Send("state;5;0;7;90;0;0;");
		Play("wait 0.3");
		GameObject other = GameObject.Find("Bob");
		Near(new Vector3(5, 0, 7), other.transform.position);
		Assert.Equal("2", Main.PlayerCount.text);
		bob.Send("leave");
		Play("wait 0.3");
		Assert.Null(GameObject.Find("Bob"));
	}

	[Fact]
	public void FollowCameraSitsBehindAndAbove()
	{
		Offline();
		Transform target = Main.mPlayer.transform;
		target.eulerAngles = new Vector3(0, 90, 0);
		foreach (Action preset in new Action[] { Main.mFollow.SetForCar, Main.mFollow.SetForBike, () => Main.mFollow.SetForPlane(1) })
		{
			preset();
			Main.mFollow.Retarget(target);
			// The target faces +x, so for each preset, after Retarget the camera must sit
			// MaxMaxDistance back along −x and OffsetY above the target.
			Near(target.position - target.forward * Main.mFollow.MaxMaxDistance + Vector3.up * Main.mFollow.OffsetY, Main.transform.position);
		}
	}
}
