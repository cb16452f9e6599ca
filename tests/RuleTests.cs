/*
 * Drives the game through GameTest helpers and asserts on the shared static state of Main and
 * Networker, on chat lines, UI text and Host.Sounds. Each test first calls Offline() or Start(),
 * then runs Play steps that press, type, set values or wait. Some tests set Networker counters
 * directly before calling prize or join methods, so their results depend on that shared state.
 * Gain measures what a prize call pays.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
	/// <summary>
	/// Returns the change in Main.Money across the call, so 500 before and 10500 after gives 10000.
	/// </summary>
	int Gain(Action prize)
	{
		int before = Main.Money;
		prize();
		return Main.Money - before;
	}

	[Fact]
	public void NameAndChatFiltersCutEveryListedWord()
	{
		Offline();
		// Separators and listed words sit around the letters a to e, so after filtering only
		// "abcde" is left, in both the name and the chat message.
		const string all = "a:b;c\\dMommomfuckFuckbitchBitchwhoreWhoreShitshite";
		Play("press InputField", "type " + all, "press OnNameChange");
		Assert.Equal("abcde", Main.PlayerName);
		Say(all);
		Assert.EndsWith("abcde: </color>abcde", Main.ChatBox.text);
	}

	[Fact]
	public void ChatHelpPoliceAndCountdown()
	{
		Offline();
		Play("wait 5");
		Host.Sounds.Clear();
		Say("/police");
		Say("/police");
		// Host.Sounds was cleared first, so two /police calls must add exactly one police sound.
		Assert.Single(Host.Sounds, "police");
		Say("/help");
		Assert.Contains("known chat commands", Main.Chat[3]);
		Say("/countdown");
		Play("wait 5.1");
		Assert.Contains("11111", Main.Chat[2]);
		Assert.Contains("GOGOGOGO", Main.Chat[3]);
	}

	[Fact]
	public void PrizePlacesOfEachMinigame()
	{
		Offline();
		int[] prize = { 10000, 5000, 2500, 0 }, racePrize = { 10000, 7500, 5000, 2500, 0 };
		for (int left = 1; left <= 4; left++)
		{
			// The place prize is prize[left - 1]: when one player is left the prize is 10000, and
			// when four are left it is 0.
			Networker.peebsinderp = Networker.peebsinfallout = left;
			Assert.Equal(prize[left - 1], Gain(Main.CheckPrizeDerpy));
			Assert.Equal(prize[left - 1], Gain(Main.CheckPrizeFallout));
		}
		Networker.peebsjoinedrace = 5;
		for (int finished = 0; finished <= 4; finished++)
		{
			// With 5 joined, finished counts the players already over the line, so the first
			// finisher gets 10000 and the fifth gets 0. Each call resets derpynation from 3 to 0.
			Networker.peebsinrace = 5 - finished;
			Main.derpynation = 3;
			Assert.Equal(racePrize[finished], Gain(Main.CheckPrizeRace));
			Assert.Equal(0, Main.derpynation);
		}
		// derpynation is still 0 from the last call, so the same counts that paid 10000 now pay
		// nothing.
		Networker.peebsinrace = 5;
		Assert.Equal(0, Gain(Main.CheckPrizeRace));
	}

	[Fact]
	public void FinishLineIgnoresOtherCars()
	{
		Offline();
		Play("press Flip", "wait 0.1");
		Main.derpynation = 3;
		// A second car is placed short of the line and moves in +z so that it crosses the line;
		// the player's derpynation must stay 3.
		Transform other = UnityEngine.Object.Instantiate(Main.Vehicles[1], new Vector3(103, 0.3f, -12), Quaternion.identity);
		other.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
		Play("wait 0.6");
		Assert.True(other.position.z > -10);
		Assert.Equal(3, Main.derpynation);
	}

	[Fact]
	public void ShopBeepsWithoutEnoughMoneyAndClampsItems()
	{
		Offline();
		Main.Money = 999;
		Host.Sounds.Clear();
		// With 999 money, both buy attempts beep and nothing is bought.
		Play("press OpenShop", "press OnShopBuy", "press OnShopCategory 3", "press OnShopBuy");
		Assert.Equal(999, Main.Money);
		Assert.False(Main.mCar || Main.mPlayer.hasWeapon);
		Assert.Equal(2, Host.Sounds.FindAll(s => s == "beep").Count);
		Assert.True(Main.WeaponHolder.gameObject.activeSelf);
		string[] top = { "14000", "5000", "50000", "5000" };
		for (int category = 0; category < 4; category++)
		{
			// Both Next -1 and Next 20 clamp, to the first and the last price of each category.
			Play("press OnShopCategory " + category, "press OnShopNext -1");
			Assert.Equal("Price: " + new[] { 1000, 3000, 20000, 2000 }[category], Main.ShopPrice.text);
			Play("press OnShopNext 20");
			Assert.Equal("Price: " + top[category], Main.ShopPrice.text);
		}
	}

	[Fact]
	public void SettingsCycleAndReset()
	{
		Start();
		// Each press moves shadow quality one step on from the starting setting, and only Off
		// turns the light's shadows to None.
		foreach (string shadow in new[] { "Mid", "Off", "Low" })
		{
			Play("press GOnShadowQuality");
			Assert.Equal(shadow, Main.ShadowOn.text);
			Assert.Equal(shadow == "Off" ? LightShadows.None : LightShadows.Hard, UnityEngine.Object.FindObjectOfType<Light>().shadows);
		}
		Play("press GOnAA", "press GOnAA", "press GOnVis", "press GOnVis");
		Assert.Equal(("Off", 0, "High"), (Main.GraphicsOn.text, QualitySettings.antiAliasing, Main.LODONTEXT.text));
		// Reset must undo every change above and also store ShadowQuality as 1.
		Play("press GOnAA", "press GOnVis", "press GOnShadowQuality", "set Shadow 7", "press GOnShadowDistance", "press GOnReset");
		Assert.Equal(("Off", "Low", "High", 0f, 5f), (Main.GraphicsOn.text, Main.ShadowOn.text, Main.LODONTEXT.text, Main.Shadow.value, QualitySettings.shadowDistance));
		Assert.Equal(1, PlayerPrefs.GetInt("ShadowQuality"));
	}

	[Fact]
	public void GodModeLastsFiveSecondsAfterEachSpawn()
	{
		Offline();
		Main.Hit(50);
		Assert.Equal(100, Main.HP);
		Play("wait 5.1");
		Main.Hit(50);
		Assert.Equal(50, Main.HP);
		// This 60-point hit at 50 HP should bring a respawn, so 2.1 s later god mode is active
		// again and the next hit leaves HP at 100.
		Main.Hit(60);
		Play("wait 2.1");
		Main.Hit(50);
		Assert.Equal(100, Main.HP);
	}

	[Fact]
	public void WithNoServerTheDisPanelShowsAndRetryAsksAgain()
	{
		Start();
		// No server answers within 0.6 s, so the Dis panel replaces the server list.
		Play("press OnServerPressed 0", "wait 0.6");
		Assert.False(Main.Choose.activeSelf);
		Assert.True(Main.Dis.activeSelf && !Main.ServerList.activeSelf);
		Play("press Retry");
		Assert.True(Main.ServerList.activeSelf && !Main.Dis.activeSelf);
		Play("wait 0.6");
		Assert.True(Main.Dis.activeSelf);
		// A server that answered the syn and then went away before the join.
		Networker.synReceived = true;
		Play("press OnServerPressed 0", "press FinalizeSpawn", "wait 0.6");
		Assert.True(Main.Menu.activeSelf && Main.Dis.activeSelf && !Main.GameInterface.activeSelf);
	}

	[Fact]
	public void JoiningDerpyOrRaceNeedsACarAndAFreeSpawn()
	{
		Offline();
		Buy(1, 0);
		foreach (Action<int> join in new Action<int>[] { Main.JoinDerpy, Main.JoinRigpy })
		{
			// Buying does not seat the player, so spawn 0 is refused and derpynation is cleared
			// from -2 to 0. Spawn 3 gets the too-many-players message.
			Main.derpynation = -2;
			join(0);
			Assert.Contains("you must be in a car to join", Main.Chat[3]);
			Assert.Equal(0, Main.derpynation);
			join(3);
			Assert.Contains("too many players joined", Main.Chat[3]);
		}
	}

	[Fact]
	public void PlayerJumpsOnlyFromTheGround()
	{
		Offline();
		Play("wait 0.5", "press Jump", "wait 0.2");
		float y = Main.mPlayer.mRigidbody.velocity.y;
		// The player is now in the air, so this second jump must leave the vertical velocity
		// unchanged.
		Main.mPlayer.Jump(1);
		Assert.Equal(y, Main.mPlayer.mRigidbody.velocity.y);
	}
}
