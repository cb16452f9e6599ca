/*
 * Runs the game client from one component: the menu and character chooser, spawning and
 * respawning, switching controls between walking and the owned vehicle, chat commands, minigame
 * entry and prizes, the shop and money, and graphics settings. Start loads the saved name, money
 * and settings and begins the UDP sync check. A server button then leads to BeginChoose, ChooseDir
 * swaps the preview character, and FinalizeSpawn connects and calls Spawn. Update does the
 * per-frame work: minigame exit checks, Escape handling, reading the chat keyboard, the money
 * animation, and routing joystick input to the player or the vehicle. State is shared through
 * static fields such as mPlayer, Money, HP, Chat and derpynation, and through Networker's static
 * counters and flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Minigame state. 0 means none. The chat commands set -1, -2 and -3 for fallout, derpy and
    /// race. JoinFallout, JoinDerpy and JoinRigpy set 1, 2 and 3. Update, the CheckPrize methods
    /// and leaving the game set it back to 0.
    /// </summary>
    public static int derpynation = 0;
    /// <summary>
    /// Seconds shown in the registration messages; this class only reads it.
    /// </summary>
    public static int nextMiniGames = 0;
    public static bool isGrounded = true;
    public static string PlayerName = "Player1";
    /// <summary>
    /// Set to realtimeSinceStartup each time a UDP receive is started: in Start, in the CheckSyn
    /// retry and in Retry.
    /// </summary>
    public static float synTime = 0f;
    /// <summary>
    /// Money is the saved whole balance. MoneyF is the displayed value; Update lerps it from
    /// MoneyFake toward Money after AddMoney, and DecreaseMoney snaps it.
    /// </summary>
    public static int Money = 0;
    public static float MoneyF = 0f;
    /// <summary>
    /// Health from 0 to 100. Hit subtracts from it, Respawn refills it, and Update shows HP / 100
    /// as the health bar fill, so 40 gives a fill of 0.4.
    /// </summary>
    public static float HP = 100f;
    /// <summary>
    /// True only on the first launch, when the FirstLoad pref is still 0. Spawn gives the 10000
    /// start bonus once and then clears it.
    /// </summary>
    public static bool FirstLoad = false;
    public static float vis = 100f;
    /// <summary>
    /// EnterMessage picks one of these at random for each chat line to color the sender's name;
    /// ColorEnder closes the tag.
    /// </summary>
    public static string[] ColorTags = new string[] { "<color=#00ffffff>", "<color=#008000ff>", "<color=#00ff00ff>", "<color=#800000ff>", "<color=#808000ff>" };
    public static string ColorEnder = "</color>";
    /// <summary>
    /// Four-line rolling chat buffer. Each new line shifts entries 1 to 3 down to 0 to 2, drops the
    /// old Chat[0], and goes into Chat[3].
    /// </summary>
    public static string[] Chat = new string[4];
    /// <summary>
    /// Indices into mColors picked in the shop for the preview car; -1 means no pick. OpenShop,
    /// OnShopCategory and OnShopNext reset them, and OnShopBuy copies them into PermaColor1/2 for
    /// Flip to reapply.
    /// </summary>
    public static int Color1 = -1;
    public static int Color2 = -1;
    public static int PermaColor1 = -1;
    public static int PermaColor2 = -1;
    /// <summary>
    /// Toggled between 0 and 1 by GOnVis. A value of 1 shows "Low" and 0 shows "High". It is saved
    /// under the "LODONN" key.
    /// </summary>
    public static int LODON = 1;
    public static string ChatText = string.Empty;
    public static int ServerNumber = 0;
    public static int CharacterID = 0;
    /// <summary>
    /// Count of chat messages sent. RemoveChat compares it with the number it was started with, so
    /// only the newest message clears ChatText.
    /// </summary>
    public static int ChatInt = 0;

    private delegate void PopUpMethod();

    public Texture2D ShareImage;
    public GameObject[] DerpySpawns;
    public GameObject[] RaceSpawns;
    public RaceBlock mRaceBlock;
    public GameObject Derpy;
    public RealFallout mFallout;
    public Transform[] FalloutSpawns;
    public GameObject Snow;
    public Transform Deathrun;
    public Transform DeathrunOP;
    public Transform[] Characters;
    public Transform[] Vehicles;
    public Transform[] Weapons;
    public Transform[] SpawnPoints;
    public Slider Vis;
    public Slider Shadow;
    public Slider slider;
    public GameObject[] Servers;
    public Transform WeaponHolder;
    public Transform CarHolder;
    public Transform BikeHolder;
    public Transform PlaneHolder;
    public Transform[] ShopPlanes;
    public Transform[] ShopWeapons;
    public Transform[] ShopBikes;
    public int[] ShopCarsPrice;
    public int[] ShopBikesPrice;
    public int[] ShopPlanesPrice;
    public int[] ShopWeaponsPrice;
    public GameObject ServerList;
    public GameObject SpawnCam;
    public GameObject ChoosePoint;
    public GameObject Choose;
    public GameObject InputWindow;
    public GameObject PlaneControlls;
    public GameObject JoyBack;
    public GameObject FireScopeButton;
    public GameObject ScopeCam;
    public GameObject ScopeButton;
    public GameObject EnterVehicleButton;
    public GameObject RewardButton;
    public GameObject ShopMenu;
    public GameObject ShopCam;
    public GameObject CarControlls;
    public GameObject FootControlls;
    public GameObject GameInterface;
    public GameObject Menu;
    public GameObject Settings;
    public GameObject Shop;
    public GameObject Server;
    public GameObject Dis;
    public Color[] mColors;
    public UnityEngine.UI.InputField Field;
    public Text LODONTEXT;
    public Text RecServer2;
    public Text RecServer;
    public Text ChatBox;
    public Text serverCounter;
    public Text bane;
    public Text GraphicsOn;
    public Text ShadowOn;
    public Text ShopPrice;
    public Text AllPlayers;
    public Text PlayerCount;
    public Text Ping;
    public Text[] Moneys;
    public Text[] Ammos;
    public Text cfirst;
    public Text csecond;
    public Text cthird;
    public AudioSource audioSource;
    public AudioClip Police;
    public AudioClip Beep;
    public AudioClip Button;
    public AudioClip CarSwitchSound;
    public AudioClip CheckPointSound;
    private PopUpMethod mPopUpOk;
    private PopUpMethod mPopUpCancel;
    public Networker mNetworker;
    public Follow mFollow;
    /// <summary>
    /// The current character. BeginChoose, ChooseDir and Spawn replace it. It is static so the
    /// static Hit can reach it.
    /// </summary>
    public static Player mPlayer;
    /// <summary>
    /// "$" followed by MoneyF truncated to int; Update writes it to every Moneys label each frame.
    /// </summary>
    public static string MoneyLerp;
    public UnityEngine.UI.Image Health;
    /// <summary>
    /// The single owned vehicle, which may be a car, bike or plane. A purchase destroys the old
    /// one. inCar says whether the controls are driving it.
    /// </summary>
    public Vehicle mCar;
    public bool inCar;
    public int curVehicle;
    /// <summary>
    /// 0 or 1 for antialiasing off or on; saved as "AA".
    /// </summary>
    private int gGraphics;
    /// <summary>
    /// Shadow quality: 0 is off, 1 is low and 2 is mid. GOnShadowQuality cycles it.
    /// </summary>
    private int gShadow;
    /// <summary>
    /// Value of the shadow slider. UpdateGraphics sets the shadow distance to this plus 5.
    /// </summary>
    private float gShadowSize;
    public TouchScreenKeyboard keyboard;
    public UnityEngine.UI.Image mColor1;
    public UnityEngine.UI.Image mColor2;
    /// <summary>
    /// 1 selects the body color (material.color); any other value selects the "_sColor" shader
    /// property.
    /// </summary>
    public int ColorTarget;
    public GameObject ColorPicker;
    public GameObject FirstColor;
    public GameObject mColor11;
    public GameObject mColor22;
    public GameObject[] SelectedColors;
    public bool ChatOn;
    /// <summary>
    /// Time of the last siren played from chat; sirens from chat play at most once every 5 seconds.
    /// </summary>
    public float lastPolice;
    /// <summary>
    /// Time of the last AddMoney. Update pays 600 once 120 seconds have passed since then, and that
    /// payment resets this field, so the payout repeats every 120 seconds.
    /// </summary>
    private float timer;
    /// <summary>
    /// The balance when the last AddMoney started, used as the start of the display lerp.
    /// </summary>
    private float MoneyFake;
    private bool CountingMoney;
    private float lastJump;
    /// <summary>
    /// Index of the bought plane within the plane category, passed to mFollow.SetForPlane when
    /// entering.
    /// </summary>
    private int PGPlane;
    /// <summary>
    /// True for 5 seconds after Spawn and Respawn; Hit ignores damage while it is set.
    /// </summary>
    private static bool GodMode;
    /// <summary>
    /// Index of the item within ShopCategory. Categories are 0 cars, 1 bikes, 2 planes and 3
    /// weapons.
    /// </summary>
    private int ShopItem;
    private int ShopCategory;
    private Transform CurrentShopItem;
    public GameObject[] WeaponHolderItems;
    public Car ShopCar;
    /// <summary>
    /// Index into Vehicles of the last bought vehicle. Cars use 0 to 13, bikes are offset by 14 and
    /// planes by 16. Flip rebuilds the vehicle from it.
    /// </summary>
    public int VehicleID;
    /// <summary>
    /// Passed to Player.Jump. Each /jump triples it, so the value goes 1, 3, 9, 27.
    /// </summary>
    public int jumpHeight = 1;
    private Vehicle.VehicleType lastVehicleType = Vehicle.VehicleType.Car;
    /// <summary>
    /// Progress of the money animation from 0 to 1. It starts at 1, so nothing animates until
    /// AddMoney sets it to 0. It grows by 0.3 per second, so one animation takes about 3.3 seconds.
    /// </summary>
    private float tParam = 1f;
    /// <summary>
    /// Steering and throttle buffer. mInputX and mInputY each change one axis and then send the
    /// whole vector to the car.
    /// </summary>
    public Vector2 InputAxis;
    public bool first = true;

    public void OnColorSelect(int SelectedColorType)
    {
        ColorPicker.SetActive(true);
        ColorTarget = SelectedColorType;
    }

    public void OnColorPick(int Color)
    {
        if (ColorTarget == 1)
        {
            Color1 = Color;
            ShopCar.mRenderer.material.color = mColors[Color];
        }
        else
        {
            ShopCar.mRenderer.material.SetColor("_sColor", mColors[Color]);
            Color2 = Color;
        }
        ColorPicker.SetActive(false);
    }

    public void JoinFallout()
    {
        mFallout.mReset();
        derpynation = 1;
        Shop.SetActive(false);
        if (ShopMenu.activeSelf)
        {
            CloseShop();
        }
        if (inCar)
        {
            // EnterVehicle toggles, so calling it while inCar puts the player back on foot.
            EnterVehicle();
        }
        else
        {
            StopScope();
            StopFire();
        }
        mFallout.gameObject.SetActive(true);
        // The int Range excludes its upper bound, so any index from 0 to Length - 1 can come up.
        int spawn = UnityEngine.Random.Range(0, FalloutSpawns.Length);
        mPlayer.transform.position = FalloutSpawns[spawn].transform.position;
        mPlayer.transform.forward = FalloutSpawns[spawn].transform.forward;
    }

    public void JoinDerpy(int Spawn)
    {
        // With 8 derpy spawns, slots 0 to 7 are accepted and slot 8 or higher gets the error.
        if (Spawn > DerpySpawns.Length - 1)
        {
            EnterMessageServer("Error: too many players joined the minigame");
            derpynation = 0;
            return;
        }
        if (mCar != null && mCar.vehicle == Vehicle.VehicleType.Car)
        {
            derpynation = 2;
            Shop.SetActive(false);
            if (!inCar)
            {
                EnterVehicle();
            }
            mCar.transform.position = DerpySpawns[Spawn].transform.position;
            mCar.transform.forward = DerpySpawns[Spawn].transform.forward;
            // Clearing both velocities keeps the car from carrying its old motion into the start
            // position.
            mCar.mRigidbody.velocity = Vector3.zero;
            mCar.mRigidbody.angularVelocity = Vector3.zero;
            return;
        }
        EnterMessageServer("Error: couldn't join the minigame, you must be in a car to join /derpy, next round starts in 5 mins");
        derpynation = 0;
    }

    public void JoinRigpy(int Spawn)
    {
        mRaceBlock.BeginMoving();
        if (Spawn > RaceSpawns.Length - 1)
        {
            EnterMessageServer("Error: too many players joined the minigame");
            derpynation = 0;
            return;
        }
        if (mCar != null && mCar.vehicle == Vehicle.VehicleType.Car)
        {
            derpynation = 3;
            if (!inCar)
            {
                EnterVehicle();
            }
            mCar.transform.position = RaceSpawns[Spawn].transform.position;
            mCar.transform.forward = RaceSpawns[Spawn].transform.forward;
            mCar.mRigidbody.velocity = Vector3.zero;
            mCar.mRigidbody.angularVelocity = Vector3.zero;
            return;
        }
        EnterMessageServer("Error: couldn't join the minigame, you must be in a car to join /race, next round starts in 5 mins");
        derpynation = 0;
    }

    void Start()
    {
        // Starts at 1 because FirstColor itself serves as the button for mColors[0]. Each clone
        // sits 0.13 screen heights lower per index; at a height of 1080, i = 2 is 280.8 pixels
        // below.
        for (int i = 1; i < mColors.Length; i++)
        {
            GameObject colorButton = Instantiate(FirstColor);
            colorButton.transform.SetParent(FirstColor.transform.parent, false);
            RectTransform firstRect = FirstColor.GetComponent<RectTransform>();
            RectTransform rect = colorButton.GetComponent<RectTransform>();
            rect.position = new Vector3(firstRect.position.x, firstRect.position.y - 0.13f * i * Screen.height, firstRect.position.z);
            rect.localScale = firstRect.localScale;
            UnityEngine.UI.Button button = colorButton.GetComponent<UnityEngine.UI.Button>();
            UnityEngine.UI.Image image = colorButton.GetComponent<UnityEngine.UI.Image>();
            image.color = mColors[i];
            // Each lambda captures its own copy. The for variable i is shared across iterations,
            // so capturing i directly would give every button the final value.
            int color = i;
            button.onClick.AddListener(() => { OnColorPick(color); });
        }
        // The second argument turns off test mode.
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        // Both empty lines are set in one chained assignment before the two greeting lines fill
        // slots 0 and 1.
        Chat[2] = Chat[3] = string.Empty;
        Chat[0] = "<color=#ff0000ff>Server: Click on the chat box to type, click on the chat icon to hide the chat.</color> Only nearby players will receive your message. Have fun!";
        Chat[1] = "<color=#ff0000ff>Server: Type /help for a list of commands and fun stuff.</color>";
        // On first launch the pref is 0. A name from Player100 to Player2999 is made, because the
        // upper bound 3000 is excluded, and saved.
        if (PlayerPrefs.GetInt("FirstLoad", 0) == 0)
        {
            FirstLoad = true;
            PlayerPrefs.SetInt("FirstLoad", 1);
            PlayerName = "Player" + UnityEngine.Random.Range(100, 3000);
            PlayerPrefs.SetString("PlayerName", PlayerName);
        }
        else
        {
            PlayerName = PlayerPrefs.GetString("PlayerName");
            if (PlayerPrefs.GetInt("RatedBefore", 0) == 0)
            {
                PlayerPrefs.SetInt("RatedBefore", 1);
            }
        }
        // Removes a fixed list of substrings. Replace is case-sensitive, so each word is listed in
        // two casings. The chat path in Update and OnNameChange use the same list.
        PlayerName = PlayerName.Replace(":", string.Empty);
        PlayerName = PlayerName.Replace("Mom", string.Empty);
        PlayerName = PlayerName.Replace("mom", string.Empty);
        PlayerName = PlayerName.Replace("fuck", string.Empty);
        PlayerName = PlayerName.Replace("Fuck", string.Empty);
        PlayerName = PlayerName.Replace("bitch", string.Empty);
        PlayerName = PlayerName.Replace("Bitch", string.Empty);
        PlayerName = PlayerName.Replace("whore", string.Empty);
        PlayerName = PlayerName.Replace("Whore", string.Empty);
        PlayerName = PlayerName.Replace("Shit", string.Empty);
        PlayerName = PlayerName.Replace("shit", string.Empty);
        PlayerName = PlayerName.Replace(";", string.Empty);
        PlayerName = PlayerName.Replace("\\", string.Empty);
        bane.text = PlayerName;
        Money = PlayerPrefs.GetInt("Money", 0);
        // Starts the display at the saved balance so nothing animates at launch.
        MoneyF = Money;
        PlayerPrefs.Save();
        synTime = Time.realtimeSinceStartup;
        mNetworker = GetComponent<Networker>();
        // Started by name, which passes 0.25 as the delay; Retry starts it the same way.
        StartCoroutine("CheckSyn", 0.25f);
        mFollow = GetComponent<Follow>();
        audioSource = GetComponent<AudioSource>();
        gShadow = PlayerPrefs.GetInt("ShadowQuality", 1);
        gShadowSize = PlayerPrefs.GetFloat("ShadowSize", 0f);
        LODON = PlayerPrefs.GetInt("LODONN", 0);
        vis = 100f;
        gGraphics = PlayerPrefs.GetInt("AA", 0);
        // Applies the loaded values and writes them back to PlayerPrefs.
        UpdateGraphics();
        // Starts the UDP receive after synTime was recorded above. CheckSyn checks 0.25 seconds
        // later whether the sync arrived.
        mNetworker.ReceiveUDP();
    }

    public void OnChat()
    {
        // Flips ChatOn and the chat box visibility in one step. ChatOn also gates the siren in
        // EnterMessage.
        ChatBox.gameObject.SetActive(ChatOn = !ChatOn);
    }

    public void EnterChat()
    {
        // Opens the on-screen keyboard. Update polls keyboard.done and takes the text from there.
        keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
    }

    public void Flip()
    {
        if (mCar != null && inCar)
        {
            FlipCar();
            CloseShop();
        }
        else if (mCar == null)
        {
            Transform vehicle = Instantiate(Vehicles[VehicleID]);
            mCar = vehicle.gameObject.GetComponent<Vehicle>();
            if (mCar.mCar != null)
            {
                if (mCar.mCar.Colors == 1 && PermaColor1 != -1)
                {
                    mCar.mCar.mRenderer.material.color = mColors[PermaColor1];
                }
                else if (mCar.mCar.Colors == 2)
                {
                    if (PermaColor1 != -1)
                    {
                        mCar.mCar.mRenderer.material.color = mColors[PermaColor1];
                    }
                    if (PermaColor2 != -1)
                    {
                        mCar.mCar.mRenderer.material.SetColor("_sColor", mColors[PermaColor2]);
                    }
                }
            }
            vehicle.position = mPlayer.transform.position;
            vehicle.transform.forward = mPlayer.transform.forward;
            // Cleared so that EnterVehicle takes its entering branch.
            inCar = false;
            EnterVehicle();
            CloseShop();
        }
        else
        {
            mCar.transform.position = mPlayer.transform.position;
            mCar.transform.forward = mPlayer.transform.forward;
            mCar.mRigidbody.velocity = Vector3.zero;
            mCar.mRigidbody.angularVelocity = Vector3.zero;
            inCar = false;
            EnterVehicle();
            CloseShop();
        }
    }

    public void FlipCar()
    {
        if (mCar != null)
        {
            Vector3 forward = mCar.transform.forward;
            forward.y = 0f;
            mCar.transform.forward = forward.normalized;
            mCar.mRigidbody.velocity = Vector3.zero;
            mCar.mRigidbody.angularVelocity = Vector3.zero;
        }
    }

    public void EnterMessage(string PlayerName, string Message)
    {
        if (Message.Contains("adminactivated"))
        {
            if (Message.Contains("/police"))
            {
                audioSource.PlayOneShot(Police, 0.75f);
                AddMoney(5000);
            }
            // Main.PlayerName is the local player's name, not the sender name passed in as a
            // parameter.
            if (Message.Contains("/kill " + Main.PlayerName))
            {
                Hit(100);
            }
            return;
        }
        Chat[0] = Chat[1];
        Chat[1] = Chat[2];
        Chat[2] = Chat[3];
        // The color is picked again for every line, so the same sender can appear in different
        // colors.
        Chat[3] = ColorTags[UnityEngine.Random.Range(0, ColorTags.Length)] + PlayerName + ": " + ColorEnder + Message;
        ChatBox.text = Chat[0] + "\n" + Chat[1] + "\n" + Chat[2] + "\n" + Chat[3];
        if (Message.Contains("/police") || Message.Contains("/Police"))
        {
            // The siren plays only when chat is visible and 5 seconds have passed; with /police at
            // t = 10 and t = 13, the second stays silent.
            if (ChatOn && Time.time - lastPolice > 5f)
            {
                audioSource.PlayOneShot(Police, 0.75f);
                lastPolice = Time.time;
            }
        }
        else if (Message.Contains("/help"))
        {
            // The help text is added after the echoed /help line, so the buffer takes two new
            // lines.
            Chat[0] = Chat[1];
            Chat[1] = Chat[2];
            Chat[2] = Chat[3];
            Chat[3] = "<color=#ff0000ff>Server: known chat commands /jump /countdown /race /fallout /derpy /deathrun /runsniper /police /snow /freemoney (/help for this message)</color>";
            ChatBox.text = Chat[0] + "\n" + Chat[1] + "\n" + Chat[2] + "\n" + Chat[3];
        }
        else if (Message.Contains("/Countdown") || Message.Contains("/countdown"))
        {
            // Every matching message starts its own countdown coroutine.
            StartCoroutine(Countdown());
        }
    }

    public void EnterMessageServer(string Message)
    {
        Chat[0] = Chat[1];
        Chat[1] = Chat[2];
        Chat[2] = Chat[3];
        Chat[3] = "<color=#ff0000ff>Server: " + Message + "</color>";
        ChatBox.text = Chat[0] + "\n" + Chat[1] + "\n" + Chat[2] + "\n" + Chat[3];
    }

    public void CheckPrizeDerpy()
    {
        if (Networker.peebsinderp <= 1)
        {
            EnterMessageServer("You won 1st place 10,000$");
            AddMoney(10000);
        }
        else if (Networker.peebsinderp <= 2)
        {
            EnterMessageServer("You won 2nd place 5,000$");
            AddMoney(5000);
        }
        else if (Networker.peebsinderp <= 3)
        {
            EnterMessageServer("You won 3rd place 2,500$");
            AddMoney(2500);
        }
        derpynation = 0;
    }

    public void CheckPrizeFallout()
    {
        if (Networker.peebsinfallout <= 1)
        {
            EnterMessageServer("You won 1st place 10,000$");
            AddMoney(10000);
        }
        else if (Networker.peebsinfallout <= 2)
        {
            EnterMessageServer("You won 2nd place 5,000$");
            AddMoney(5000);
        }
        else if (Networker.peebsinfallout <= 3)
        {
            EnterMessageServer("You won 3rd place 2,500$");
            AddMoney(2500);
        }
        derpynation = 0;
    }

    public void CheckPrizeRace()
    {
        if (derpynation != 3)
        {
            return;
        }
        Shop.SetActive(true);
        if (Networker.peebsjoinedrace - Networker.peebsinrace == 0)
        {
            EnterMessageServer("You won 1st place 10,000$");
            AddMoney(10000);
        }
        else if (Networker.peebsjoinedrace - Networker.peebsinrace == 1)
        {
            EnterMessageServer("You won 2nd place 7,500$");
            AddMoney(7500);
        }
        else if (Networker.peebsjoinedrace - Networker.peebsinrace == 2)
        {
            EnterMessageServer("You won 3rd place 5,000$");
            AddMoney(5000);
        }
        else if (Networker.peebsjoinedrace - Networker.peebsinrace == 3)
        {
            EnterMessageServer("You won 4th place 2,500$");
            AddMoney(2500);
        }
        derpynation = 0;
    }

    void Update()
    {
        // Fallout ends when the player falls below y = 110. The arena is hidden, the shop button
        // comes back, and the prize is paid.
        if (derpynation == 1)
        {
            if (mPlayer.transform.position.y < 110f)
            {
                derpynation = 0;
                mFallout.gameObject.SetActive(false);
                Shop.SetActive(true);
                CheckPrizeFallout();
            }
        }
        else if (derpynation == 2)
        {
            // Derpy ends when the player is below y = 0 or the car no longer exists.
            if (mPlayer.transform.position.y < 0f || mCar == null)
            {
                derpynation = 0;
                CheckPrizeDerpy();
            }
        }
        // Escape is handled in priority order: leave the scope, quit from the main menu, close
        // settings, close the shop. Otherwise the player leaves the game: vehicle exited, player
        // and car destroyed, connection dropped, menu shown.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (ScopeCam.activeSelf)
            {
                StopScope();
                StopFire();
            }
            else if (Menu.activeSelf)
            {
                Application.Quit();
            }
            else if (Settings.activeSelf)
            {
                Back();
            }
            else if (ShopMenu.activeSelf)
            {
                CloseShop();
            }
            else
            {
                StopScope();
                StopFire();
                if (inCar)
                {
                    EnterVehicle();
                }
                Shop.SetActive(true);
                derpynation = 0;
                if (mPlayer != null)
                {
                    Destroy(mPlayer.gameObject);
                }
                if (mCar != null)
                {
                    Destroy(mCar.gameObject);
                }
                // Cleared before DisconnectFromGame is called and the menu is shown.
                Networker.Connected = false;
                mFollow.enabled = false;
                GameInterface.SetActive(false);
                Menu.SetActive(true);
                Choose.SetActive(false);
                mNetworker.DisconnectFromGame();
            }
        }
        // Runs once per finished keyboard entry. The first matching command runs, and then any
        // non-empty text, commands included, is filtered and echoed as the player's own chat line.
        if (keyboard != null && keyboard.done)
        {
            ChatText = keyboard.text;
            keyboard = null;
            if (ChatText.Contains("/deathrun"))
            {
                if (inCar)
                {
                    EnterVehicle();
                }
                mPlayer.transform.position = Deathrun.transform.position;
                mPlayer.transform.forward = Deathrun.transform.forward;
            }
            else if (ChatText.Contains("/runsniper"))
            {
                if (inCar)
                {
                    EnterVehicle();
                }
                // Weapons[1] is handed over with ID 1, the same ID OnShopBuy uses for shop weapon
                // 1.
                mPlayer.SetWeapon(Instantiate(Weapons[1]), 1);
                mPlayer.hasWeapon = true;
                mPlayer.transform.position = DeathrunOP.transform.position;
                mPlayer.transform.forward = DeathrunOP.transform.forward;
            }
            else if (ChatText.Contains("/snow") || ChatText.Contains("/Snow"))
            {
                Snow.SetActive(!Snow.activeSelf);
            }
            else if (ChatText.Contains("/freemoney"))
            {
                AddMoney(200);
            }
            else if (ChatText.Contains("/fallout") || ChatText.Contains("/Fallout"))
            {
                // Fallout registration is refused only while a fallout is running. Derpy and race
                // accept registration at any time.
                if (derpynation == 1)
                {
                    EnterMessageServer("You are already in fallout, next Fallout is in " + nextMiniGames + " seconds.");
                }
                else
                {
                    EnterMessageServer("You have been registered, next Fallout is in " + nextMiniGames + " seconds.");
                    derpynation = -1;
                }
            }
            else if (ChatText.Contains("/derpy") || ChatText.Contains("/Derpy"))
            {
                EnterMessageServer("You have been registered (get a car ready), next Derpy is in " + nextMiniGames + " seconds.");
                derpynation = -2;
            }
            else if (ChatText.Contains("/race") || ChatText.Contains("/Race"))
            {
                EnterMessageServer("You have been registered (get a car ready), next Race is in " + nextMiniGames + " seconds.");
                derpynation = -3;
            }
            else if (ChatText.Contains("/jump") || ChatText.Contains("/Jump"))
            {
                // Compounds with each use: the first /jump gives 3, the second 9.
                jumpHeight *= 3;
                EnterMessageServer("You have enabled super jump.");
            }
            if (!ChatText.Equals(string.Empty))
            {
                // Incremented before RemoveChat starts, so that coroutine holds this message's
                // number.
                ChatInt++;
                string message = ChatText.Replace(":", string.Empty);
                message = message.Replace(";", string.Empty);
                message = message.Replace("Mom", string.Empty);
                message = message.Replace("mom", string.Empty);
                message = message.Replace("fuck", string.Empty);
                message = message.Replace("Fuck", string.Empty);
                message = message.Replace("bitch", string.Empty);
                message = message.Replace("Bitch", string.Empty);
                message = message.Replace("whore", string.Empty);
                message = message.Replace("Whore", string.Empty);
                message = message.Replace("shit", string.Empty);
                message = message.Replace("Shit", string.Empty);
                message = message.Replace("\\", string.Empty);
                ChatText = message;
                EnterMessage(PlayerName, ChatText);
                StartCoroutine(RemoveChat(ChatInt));
            }
        }
        Health.fillAmount = HP / 100f;
        // Passive income: 600 every 120 seconds without another payment, since AddMoney resets
        // timer.
        if (Time.time - timer > 120f)
        {
            AddMoney(600);
        }
        // The display moves from MoneyFake to Money. Adding 5000 to 1000 shows 1000 rising to 6000
        // over about 3.3 seconds. When the animation ends, the counting sound is stopped once.
        if (tParam < 1f)
        {
            tParam += Time.deltaTime * 0.3f;
            MoneyF = Mathf.Lerp(MoneyFake, Money, tParam);
        }
        else if (CountingMoney)
        {
            audioSource.Stop();
            CountingMoney = false;
        }
        MoneyLerp = "$" + (int)MoneyF;
        if (mPlayer != null && !inCar)
        {
            // isGrounded is set true every frame in every branch except inside EnterVehicle for
            // planes.
            isGrounded = true;
            // Falling below y = 0 on foot triggers a respawn.
            if (mPlayer.transform.position.y < 0f)
            {
                Respawn();
            }
            mPlayer.Riding = false;
            if (UIRotate.ScopedIn)
            {
                ScopeCam.transform.position = mPlayer.transform.position + Vector3.up * 0.4f;
                ScopeCam.transform.Rotate(new Vector3(JoyStick.InputAxis.y * -15f * Time.deltaTime, JoyStick.InputAxis.x * 15f * Time.deltaTime, 0f));
                mPlayer.SniperDirection = ScopeCam.transform.forward;
                Vector3 forward = ScopeCam.transform.forward;
                forward.y = 0f;
                mPlayer.transform.forward = forward;
            }
            else
            {
                if (mCar != null)
                {
                    // The enter button shows only within 1 unit of the vehicle.
                    if (Vector3.Distance(mPlayer.transform.position, mCar.transform.position) < 1f)
                    {
                        EnterVehicleButton.SetActive(true);
                    }
                    else
                    {
                        EnterVehicleButton.SetActive(false);
                    }
                }
                else
                {
                    EnterVehicleButton.SetActive(false);
                }
                // The stick is turned into a direction relative to this camera, with height
                // removed and then normalized and scaled by stick size. Half a push gives half
                // speed whatever the camera pitch.
                Vector3 dir = transform.TransformDirection(new Vector3(JoyStick.InputAxis.x, 0f, JoyStick.InputAxis.y));
                dir.y = 0f;
                mPlayer.Dir = dir.normalized * JoyStick.InputAxis.magnitude;
                mPlayer.InputAxis = JoyStick.InputAxis;
                if (mPlayer.hasWeapon)
                {
                    // Out of ammo: the weapon is removed and ammo is floored at 0.
                    if (mPlayer.WeaponAmmo <= 0)
                    {
                        ScopeButton.SetActive(false);
                        mPlayer.RemoveWeapon();
                        mPlayer.WeaponAmmo = 0;
                    }
                    ScopeButton.SetActive(true);
                }
                else
                {
                    ScopeButton.SetActive(false);
                }
            }
        }
        else if (inCar && mCar != null)
        {
            // A vehicle below y = 0 is destroyed and the player respawns. The player is unparented
            // first because riding a bike parents them to it.
            if (mCar.transform.position.y < 0f)
            {
                mPlayer.transform.parent = null;
                inCar = false;
                Destroy(mCar.gameObject);
                Respawn();
            }
            mPlayer.Riding = true;
            if (mCar.vehicle == Vehicle.VehicleType.Plane)
            {
                // Planes take the stick as torque input; cars and bikes are steered through
                // mInputX/mInputY and the slider.
                mCar.SetTorqueAxis(JoyStick.InputAxis);
                isGrounded = true;
            }
            else
            {
                isGrounded = true;
            }
        }
        // The money label and ammo labels are refreshed every frame from MoneyLerp and the current
        // ammo.
        for (int i = 0; i < Moneys.Length; i++)
        {
            Moneys[i].text = MoneyLerp;
        }
        if (mPlayer != null && !inCar)
        {
            for (int i = 0; i < Ammos.Length; i++)
            {
                Ammos[i].text = "||" + mPlayer.WeaponAmmo;
            }
        }
    }

    public void AddMoney(int Ammount)
    {
        MoneyFake = Money;
        tParam = 0f;
        Money += Ammount;
        timer = Time.time;
        audioSource.Play();
        CountingMoney = true;
        PlayerPrefs.SetInt("Money", Money);
        PlayerPrefs.Save();
    }

    public static void Hit(int Damage)
    {
        if (GodMode)
        {
            return;
        }
        HP -= Damage;
        if (HP <= 0f && !mPlayer.Dead)
        {
            Networker.mMain.DeadPlayer();
        }
    }

    public void DeadPlayer()
    {
        mPlayer.Die();
        GameInterface.SetActive(false);
        JoyBack.SetActive(false);
        JoyStick.InputAxis = Vector2.zero;
        StartCoroutine(WakeUp());
    }

    public void BeginChoose()
    {
        transform.position = SpawnCam.transform.position;
        transform.forward = SpawnCam.transform.forward;
        Menu.SetActive(false);
        Choose.SetActive(true);
        Transform character = Instantiate(Characters[CharacterID], ChoosePoint.transform.position, ChoosePoint.transform.rotation);
        if (mPlayer != null)
        {
            Destroy(mPlayer.gameObject);
        }
        mPlayer = character.gameObject.GetComponent<Player>();
    }

    public void ChooseDir(int Dir)
    {
        pressButton();
        CharacterID += Dir;
        CharacterID = Mathf.Clamp(CharacterID, 0, Characters.Length - 1);
        Destroy(mPlayer.gameObject);
        Transform character = Instantiate(Characters[CharacterID], ChoosePoint.transform.position, ChoosePoint.transform.rotation);
        mPlayer = character.gameObject.GetComponent<Player>();
    }

    public void FinalizeSpawn()
    {
        Destroy(mPlayer.gameObject);
        Choose.SetActive(false);
        mNetworker.ConnectToServer();
        StartCoroutine("CheckConnected", 0.25f);
        Spawn();
        StartCoroutine(ChatLeSpam());
    }

    IEnumerator Countdown()
    {
        EnterMessageServer("Get Ready!!");
        yield return new WaitForSeconds(2f);
        EnterMessageServer("Countdown: 33333!!");
        yield return new WaitForSeconds(1f);
        EnterMessageServer("Countdown: 22222!!");
        yield return new WaitForSeconds(1f);
        EnterMessageServer("Countdown: 11111!!");
        yield return new WaitForSeconds(1f);
        EnterMessageServer("GOGOGOGO!!");
    }

    IEnumerator RemoveChat(int ChatyInt)
    {
        yield return new WaitForSeconds(2f);
        if (ChatInt == ChatyInt)
        {
            ChatText = string.Empty;
        }
    }

    IEnumerator WakeUp()
    {
        yield return new WaitForSeconds(2f);
        GameInterface.SetActive(true);
        JoyBack.SetActive(true);
        Respawn();
        yield return null;
    }

    IEnumerator ChatLeSpam()
    {
        yield return new WaitForSeconds(2f);
        Chat[2] = Chat[3] = string.Empty;
        Chat[0] = "<color=#ff0000ff>Server: Click on the chat box to type, click on the chat icon to hide the chat.</color> Only nearby players will receive your message. Have fun!";
        Chat[1] = "<color=#ff0000ff>Server: Type /help for a list of commands and fun stuff.</color>";
        yield return null;
    }

    public void mInputX(float value)
    {
        InputAxis.x = value;
        mCar.SetInputAxis(InputAxis);
    }

    public void mInputY(float value)
    {
        InputAxis.y = value;
        mCar.SetInputAxis(InputAxis);
    }

    public void OnSlider()
    {
        float value = slider.value;
        value = Mathf.Clamp(value, 0.123f, 0.944f);
        slider.value = value;
        if (mCar != null)
        {
            if (slider.value < 0.279f)
            {
                mCar.SetInputAxis(new Vector2(0f, -1f));
            }
            else
            {
                mCar.SetInputAxis(new Vector2(0f, value / 0.944f));
            }
        }
    }

    public void SliderDisabled()
    {
        if (slider.value < 0.279f)
        {
            slider.value = 0.279f;
            mCar.SetInputAxis(new Vector2(0f, 0f));
        }
    }

    public void Jump()
    {
        if (!inCar && Time.time - lastJump > 0.5f)
        {
            mPlayer.Jump(jumpHeight);
            lastJump = Time.time;
        }
    }

    public void EnterVehicle()
    {
        mPlayer.InputAxis = Vector2.zero;
        mPlayer.Dir = Vector3.zero;
        if (!inCar)
        {
            // A vehicle tilted more than 45 degrees from upright is levelled before entering.
            if (Vector3.Angle(Vector3.up, mCar.transform.up) > 45f)
            {
                FlipCar();
            }
            inCar = true;
            CarControlls.SetActive(true);
            FootControlls.SetActive(false);
            mPlayer.gameObject.SetActive(false);
            if (mCar.vehicle != Vehicle.VehicleType.Plane)
            {
                JoyBack.SetActive(false);
                PlaneControlls.SetActive(false);
                if (mCar.vehicle == Vehicle.VehicleType.Bike)
                {
                    lastVehicleType = Vehicle.VehicleType.Bike;
                    mPlayer.ikActive = true;
                    Bike bike = mCar.GetComponent<Bike>();
                    mPlayer.transform.position = bike.Seat.transform.position;
                    mPlayer.transform.rotation = bike.Seat.transform.rotation;
                    mPlayer.gameObject.SetActive(true);
                    mPlayer.mBike = bike;
                    mPlayer.GetComponent<CapsuleCollider>().enabled = false;
                    mPlayer.GetComponent<Rigidbody>().isKinematic = true;
                    mPlayer.transform.parent = bike.transform;
                }
            }
            else
            {
                // Planes show the joystick for torque and the plane panel instead of car controls.
                isGrounded = false;
                CarControlls.SetActive(false);
                PlaneControlls.SetActive(true);
                JoyBack.SetActive(true);
            }
            // The follow camera uses a setup for each vehicle type and then targets the vehicle.
            if (mCar.vehicle == Vehicle.VehicleType.Car)
            {
                mFollow.SetForCar();
            }
            if (mCar.vehicle == Vehicle.VehicleType.Plane)
            {
                mFollow.SetForPlane(PGPlane);
            }
            if (mCar.vehicle == Vehicle.VehicleType.Bike)
            {
                mFollow.SetForBike();
            }
            mFollow.Target = mCar.transform;
        }
        else
        {
            // Leaving puts the player upright 0.2 units to the vehicle's left and gives back the
            // camera, foot controls and physics.
            mPlayer.transform.up = Vector3.up;
            mPlayer.transform.position = mCar.transform.position - mCar.transform.right * 0.2f;
            mPlayer.gameObject.SetActive(true);
            mFollow.Target = mPlayer.transform;
            mFollow.SetForChar();
            CarControlls.SetActive(false);
            PlaneControlls.SetActive(false);
            FootControlls.SetActive(true);
            JoyBack.SetActive(true);
            mPlayer.GetComponent<CapsuleCollider>().enabled = true;
            mPlayer.GetComponent<Rigidbody>().isKinematic = false;
            inCar = false;
            mPlayer.transform.parent = null;
            mPlayer.ikActive = false;
        }
    }

    public void Scope()
    {
        if (mPlayer.WeaponID == 0)
        {
            mPlayer.FiringAuto = true;
        }
        else
        {
            UIRotate.ScopedIn = true;
            ScopeCam.SetActive(true);
            mPlayer.InputAxis = Vector2.zero;
            mPlayer.Dir = Vector3.zero;
            InputAxis = Vector2.zero;
            ScopeCam.transform.GetChild(0).GetComponent<Camera>().enabled = true;
            GetComponent<Camera>().enabled = false;
            ScopeCam.transform.position = mPlayer.transform.position + mPlayer.transform.forward * 0.2f + Vector3.up * 0.4f;
            Vector3 forward = transform.forward;
            forward.y = 0f;
            forward.Normalize();
            mPlayer.transform.forward = forward;
            ScopeCam.transform.forward = Quaternion.AngleAxis(-15f, transform.right) * transform.forward;
            Shop.SetActive(false);
            FootControlls.SetActive(false);
            FireScopeButton.SetActive(true);
        }
    }

    public void StopScope()
    {
        if (mPlayer.WeaponID == 0)
        {
            mPlayer.FiringAuto = false;
        }
    }

    public void Fire()
    {
        Shop.SetActive(true);
        FootControlls.SetActive(true);
        JoyBack.SetActive(true);
        FireScopeButton.SetActive(false);
        UIRotate.ScopedIn = false;
        GetComponent<Camera>().enabled = true;
        ScopeCam.SetActive(false);
        mPlayer.lastSniperBullet++;
    }

    public void StopFire()
    {
        Shop.SetActive(true);
        FootControlls.SetActive(true);
        JoyBack.SetActive(true);
        FireScopeButton.SetActive(false);
        UIRotate.ScopedIn = false;
        GetComponent<Camera>().enabled = true;
        ScopeCam.SetActive(false);
    }

    public void Spawn()
    {
        GameInterface.SetActive(true);
        Menu.SetActive(false);
        int spawn = UnityEngine.Random.Range(0, SpawnPoints.Length);
        Transform character = Instantiate(Characters[CharacterID], SpawnPoints[spawn].position, SpawnPoints[spawn].rotation);
        mFollow.Retarget(character);
        mFollow.enabled = true;
        mPlayer = character.gameObject.GetComponent<Player>();
        mPlayer.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
        mPlayer.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
        if (FirstLoad)
        {
            AddMoney(10000);
            FirstLoad = false;
        }
        else
        {
            int day = DateTime.Today.Day;
            if (day != PlayerPrefs.GetInt("LastDay"))
            {
                PlayerPrefs.SetInt("LastDay", day);
                PlayerPrefs.Save();
                AddMoney(5000);
            }
        }
        GodMode = true;
        StartCoroutine(DisableGodMode(5));
    }

    public void OnA(int Dir)
    {
        mCar.mPlane.OnA = Dir;
    }

    public void Respawn()
    {
        PlaneControlls.SetActive(false);
        StopFire();
        CarControlls.SetActive(false);
        FootControlls.SetActive(true);
        JoyBack.SetActive(true);
        mPlayer.mRigidbody.isKinematic = false;
        mPlayer.GetComponent<CapsuleCollider>().enabled = true;
        mPlayer.GetComponent<Rigidbody>().isKinematic = false;
        mFollow.Retarget(mPlayer.transform);
        mFollow.enabled = true;
        mPlayer.ikActive = false;
        mPlayer.Dead = false;
        int spawn = UnityEngine.Random.Range(0, SpawnPoints.Length);
        if (mCar != null)
        {
            if (mCar.transform.position.y < 0f)
            {
                mPlayer.transform.parent = null;
                Destroy(mCar.gameObject);
            }
        }
        inCar = false;
        mPlayer.gameObject.SetActive(true);
        mPlayer.transform.position = SpawnPoints[spawn].position;
        mPlayer.transform.rotation = SpawnPoints[spawn].rotation;
        mPlayer.Alive();
        StartCoroutine(DisableGodMode(5));
        GodMode = true;
        HP = 100f;
    }

    IEnumerator DisableGodMode(int Delay)
    {
        yield return new WaitForSeconds(Delay);
        GodMode = false;
        yield return null;
    }

    public void pressButton()
    {
        audioSource.PlayOneShot(Button);
    }

    public void OnCheckPoint()
    {
        audioSource.PlayOneShot(CheckPointSound, 0.7f);
    }

    public void CarSwitched()
    {
        audioSource.PlayOneShot(CarSwitchSound);
    }

    public void OnNamePress()
    {
        audioSource.PlayOneShot(Button);
    }

    public void OnServerPressed(int Value)
    {
        pressButton();
        if (Networker.synReceived)
        {
            ServerNumber = Value;
            BeginChoose();
        }
    }

    public IEnumerator CheckConnected(float Delay)
    {
        yield return new WaitForSeconds(Delay);
        if (!Networker.Connected)
        {
            mNetworker.ConnectToServer();
            yield return new WaitForSeconds(Delay);
            if (!Networker.Connected)
            {
                Disconnected();
            }
        }
        yield return null;
    }

    public IEnumerator CheckSyn(float Delay)
    {
        yield return new WaitForSeconds(Delay);
        if (!Networker.synReceived)
        {
            synTime = Time.realtimeSinceStartup;
            mNetworker.ReceiveUDP();
            yield return new WaitForSeconds(Delay);
            if (!Networker.synReceived)
            {
                Disconnected();
            }
        }
        yield return null;
    }

    public void Disconnected()
    {
        GameInterface.SetActive(false);
        Menu.SetActive(true);
        ServerList.SetActive(false);
        Dis.SetActive(true);
        Networker.synReceived = false;
    }

    public void Retry()
    {
        pressButton();
        synTime = Time.realtimeSinceStartup;
        mNetworker.ReceiveUDP();
        StartCoroutine("CheckSyn", 0.25f);
        ServerList.SetActive(true);
        Dis.SetActive(false);
    }

    public void OnNameChange()
    {
        string playerName = Field.text.Replace(":", string.Empty);
        playerName = playerName.Replace(";", string.Empty);
        playerName = playerName.Replace("Mom", string.Empty);
        playerName = playerName.Replace("mom", string.Empty);
        playerName = playerName.Replace("fuck", string.Empty);
        playerName = playerName.Replace("Fuck", string.Empty);
        playerName = playerName.Replace("bitch", string.Empty);
        playerName = playerName.Replace("Bitch", string.Empty);
        playerName = playerName.Replace("whore", string.Empty);
        playerName = playerName.Replace("Whore", string.Empty);
        playerName = playerName.Replace("Shit", string.Empty);
        playerName = playerName.Replace("shit", string.Empty);
        playerName = playerName.Replace("\\", string.Empty);
        Field.text = playerName;
        PlayerName = Field.text;
        bane.text = PlayerName;
        PlayerPrefs.SetString("PlayerName", PlayerName);
        PlayerPrefs.Save();
        Menu.SetActive(true);
        InputWindow.SetActive(false);
    }

    public void InputField()
    {
        InputWindow.SetActive(true);
        Menu.SetActive(false);
    }

    public void CancelInput()
    {
        InputWindow.SetActive(false);
        Menu.SetActive(true);
    }

    public void Back()
    {
        pressButton();
        Settings.SetActive(false);
        Menu.SetActive(true);
        UpdateGraphics();
    }

    public void GOnAA()
    {
        // Flips between 0 and 1 and applies the change at once.
        gGraphics = gGraphics == 1 ? 0 : 1;
        UpdateGraphics();
    }

    public void GOnShadowDistance()
    {
        gShadowSize = Shadow.value;
    }

    public void GOnVis()
    {
        if (LODON == 1)
        {
            LODON = 0;
        }
        else
        {
            LODON = 1;
        }
        UpdateGraphics();
    }

    public void GOnShadowQuality()
    {
        gShadow++;
        if (gShadow == 3)
        {
            gShadow = 0;
        }
        UpdateGraphics();
    }

    public void GOnReset()
    {
        gShadow = 1;
        gShadowSize = 0f;
        gGraphics = 0;
        vis = 100f;
        LODON = 0;
        UpdateGraphics();
    }

    public void OnOffline()
    {
        pressButton();
        Spawn();
    }

    void UpdateGraphics()
    {
        Shadow.value = gShadowSize;
        if (gGraphics == 1)
        {
            QualitySettings.antiAliasing = 2;
            GraphicsOn.text = "On";
        }
        else
        {
            QualitySettings.antiAliasing = 0;
            GraphicsOn.text = "Off";
        }
        if (gShadow == 1)
        {
            QualitySettings.shadowResolution = ShadowResolution.Low;
            FindObjectOfType<Light>().shadows = LightShadows.Hard;
            ShadowOn.text = "Low";
        }
        else if (gShadow == 2)
        {
            QualitySettings.shadowResolution = ShadowResolution.Medium;
            FindObjectOfType<Light>().shadows = LightShadows.Hard;
            ShadowOn.text = "Mid";
        }
        else
        {
            FindObjectOfType<Light>().shadows = LightShadows.None;
            ShadowOn.text = "Off";
        }
        if (LODON == 1)
        {
            LODONTEXT.text = "Low";
        }
        else
        {
            LODONTEXT.text = "High";
        }
        QualitySettings.shadowDistance = gShadowSize + 5f;
        PlayerPrefs.SetInt("ShadowQuality", gShadow);
        PlayerPrefs.SetFloat("ShadowSize", gShadowSize);
        PlayerPrefs.SetInt("AA", gGraphics);
        PlayerPrefs.SetInt("LODONN", LODON);
        PlayerPrefs.SetFloat("Vis", vis);
        PlayerPrefs.Save();
    }

    public void OpenShop()
    {
        pressButton();
        ColorPicker.SetActive(false);
        mColor11.SetActive(true);
        mColor22.SetActive(true);
        // Clears color picks so earlier choices do not carry into this visit.
        Color1 = Color2 = -1;
        ShopItem = 0;
        ShopCategory = 0;
        ShopMenu.SetActive(true);
        ShopCam.SetActive(true);
        GetComponent<Camera>().enabled = false;
        WeaponHolder.gameObject.SetActive(false);
        GameInterface.SetActive(false);
        CurrentShopItem = Instantiate(Vehicles[0]);
        ShopCar = CurrentShopItem.GetComponent<Car>();
        CurrentShopItem.parent = CarHolder;
        CurrentShopItem.rotation = CarHolder.rotation;
        ShopPrice.text = "Price: " + ShopCarsPrice[0];
        CurrentShopItem.localPosition = Vector3.zero;
        BetterRotate rotate = CurrentShopItem.gameObject.AddComponent<BetterRotate>();
        ShopCar.enabled = false;
        CurrentShopItem.GetComponent<Rigidbody>().isKinematic = true;
        rotate.Torque = new Vector3(0f, 1f, 0f);
        RewardButton.SetActive(false);
        PlacementState state = Advertisement.GetPlacementState("rewardedVideo");
        if (state == PlacementState.Ready || state == PlacementState.Waiting)
        {
            RewardButton.SetActive(true);
        }
    }

    public void CloseShop()
    {
        pressButton();
        if (CurrentShopItem != null)
        {
            Destroy(CurrentShopItem.gameObject);
        }
        GetComponent<Camera>().enabled = true;
        ShopCam.gameObject.SetActive(false);
        ShopMenu.SetActive(false);
        GameInterface.SetActive(true);
    }

    public void OnShopCategory(int cat)
    {
        WeaponHolder.gameObject.SetActive(false);
        ShopCategory = cat;
        ShopItem = 0;
        if (CurrentShopItem != null)
        {
            Destroy(CurrentShopItem.gameObject);
        }
        ColorPicker.SetActive(false);
        mColor11.SetActive(false);
        mColor22.SetActive(false);
        Color1 = Color2 = -1;
        if (ShopCategory == 0)
        {
            CurrentShopItem = Instantiate(Vehicles[0]);
            ShopCar = CurrentShopItem.GetComponent<Car>();
            CurrentShopItem.parent = CarHolder;
            CurrentShopItem.localRotation = Quaternion.identity;
            CurrentShopItem.localScale = Vector3.one;
            CurrentShopItem.localPosition = Vector3.zero;
            BetterRotate rotate = CurrentShopItem.gameObject.AddComponent<BetterRotate>();
            ShopCar.enabled = false;
            ShopPrice.text = "Price: " + ShopCarsPrice[0];
            CurrentShopItem.GetComponent<Rigidbody>().isKinematic = true;
            rotate.Torque = new Vector3(0f, 1f, 0f);
            if (ShopCar.Colors == 1)
            {
                mColor11.SetActive(true);
            }
            else if (ShopCar.Colors == 2)
            {
                mColor11.SetActive(true);
                mColor22.SetActive(true);
            }
        }
        else if (ShopCategory == 1)
        {
            CurrentShopItem = Instantiate(ShopBikes[0]);
            CurrentShopItem.parent = BikeHolder;
            CurrentShopItem.localRotation = Quaternion.identity;
            CurrentShopItem.localScale = Vector3.one;
            CurrentShopItem.localPosition = Vector3.zero;
            ShopPrice.text = "Price: " + ShopBikesPrice[0];
            // For bikes, planes and weapons the spinner goes on the first child, not the root.
            // Bikes and weapons spin about z, planes about y.
            BetterRotate rotate = CurrentShopItem.GetChild(0).gameObject.AddComponent<BetterRotate>();
            rotate.Torque = new Vector3(0f, 0f, 1f);
        }
        else if (ShopCategory == 2)
        {
            CurrentShopItem = Instantiate(ShopPlanes[0]);
            CurrentShopItem.parent = PlaneHolder;
            CurrentShopItem.localRotation = Quaternion.identity;
            ShopPrice.text = "Price: " + ShopPlanesPrice[0];
            CurrentShopItem.localScale = Vector3.one;
            CurrentShopItem.localPosition = Vector3.zero;
            BetterRotate rotate = CurrentShopItem.GetChild(0).gameObject.AddComponent<BetterRotate>();
            rotate.Torque = new Vector3(0f, 1f, 0f);
        }
        else if (ShopCategory == 3)
        {
            WeaponHolder.gameObject.SetActive(true);
            CurrentShopItem = Instantiate(ShopWeapons[0]);
            CurrentShopItem.parent = WeaponHolder;
            CurrentShopItem.localRotation = Quaternion.identity;
            CurrentShopItem.localScale = Vector3.one;
            ShopPrice.text = "Price: " + ShopWeaponsPrice[0];
            CurrentShopItem.localPosition = Vector3.zero;
            BetterRotate rotate = CurrentShopItem.GetChild(0).gameObject.AddComponent<BetterRotate>();
            rotate.Torque = new Vector3(0f, 0f, 1f);
        }
    }

    public void OnShopNext(int dir)
    {
        pressButton();
        ShopItem += dir;
        if (CurrentShopItem != null)
        {
            Destroy(CurrentShopItem.gameObject);
        }
        ColorPicker.SetActive(false);
        mColor11.SetActive(false);
        mColor22.SetActive(false);
        Color1 = Color2 = -1;
        if (ShopCategory == 0)
        {
            ShopItem = Mathf.Clamp(ShopItem, 0, 13);
            CurrentShopItem = Instantiate(Vehicles[ShopItem]);
            ShopCar = CurrentShopItem.GetComponent<Car>();
            CurrentShopItem.parent = CarHolder;
            CurrentShopItem.localRotation = Quaternion.identity;
            ShopPrice.text = "Price: " + ShopCarsPrice[ShopItem];
            CurrentShopItem.localScale = Vector3.one;
            CurrentShopItem.localPosition = Vector3.zero;
            BetterRotate rotate = CurrentShopItem.gameObject.AddComponent<BetterRotate>();
            ShopCar.enabled = false;
            CurrentShopItem.GetComponent<Rigidbody>().isKinematic = true;
            rotate.Torque = new Vector3(0f, 1f, 0f);
            if (ShopCar.Colors == 1)
            {
                mColor11.SetActive(true);
            }
            else if (ShopCar.Colors == 2)
            {
                mColor11.SetActive(true);
                mColor22.SetActive(true);
            }
        }
        else if (ShopCategory == 1)
        {
            ShopItem = Mathf.Clamp(ShopItem, 0, 1);
            CurrentShopItem = Instantiate(ShopBikes[ShopItem]);
            CurrentShopItem.parent = BikeHolder;
            CurrentShopItem.localRotation = Quaternion.identity;
            ShopPrice.text = "Price: " + ShopBikesPrice[ShopItem];
            CurrentShopItem.localScale = Vector3.one;
            CurrentShopItem.localPosition = Vector3.zero;
            BetterRotate rotate = CurrentShopItem.GetChild(0).gameObject.AddComponent<BetterRotate>();
            rotate.Torque = new Vector3(0f, 0f, 1f);
        }
        else if (ShopCategory == 2)
        {
            ShopItem = Mathf.Clamp(ShopItem, 0, 2);
            CurrentShopItem = Instantiate(ShopPlanes[ShopItem]);
            CurrentShopItem.parent = PlaneHolder;
            CurrentShopItem.localRotation = Quaternion.identity;
            CurrentShopItem.localScale = Vector3.one;
            CurrentShopItem.localPosition = Vector3.zero;
            ShopPrice.text = "Price: " + ShopPlanesPrice[ShopItem];
            BetterRotate rotate = CurrentShopItem.GetChild(0).gameObject.AddComponent<BetterRotate>();
            rotate.Torque = new Vector3(0f, 1f, 0f);
        }
        else if (ShopCategory == 3)
        {
            ShopItem = Mathf.Clamp(ShopItem, 0, 1);
            WeaponHolder.gameObject.SetActive(true);
            CurrentShopItem = Instantiate(ShopWeapons[ShopItem]);
            CurrentShopItem.parent = WeaponHolder;
            CurrentShopItem.localRotation = Quaternion.identity;
            CurrentShopItem.localScale = Vector3.one;
            ShopPrice.text = "Price: " + ShopWeaponsPrice[ShopItem];
            CurrentShopItem.localPosition = Vector3.zero;
            BetterRotate rotate = CurrentShopItem.GetChild(0).gameObject.AddComponent<BetterRotate>();
            rotate.Torque = new Vector3(0f, 0f, 1f);
        }
    }

    public void DecreaseMoney(int Ammount)
    {
        Money -= Ammount;
        MoneyF = Money;
        PlayerPrefs.SetInt("Money", Money);
        PlayerPrefs.Save();
    }

    public void OnShopBuy()
    {
        pressButton();
        WeaponHolder.gameObject.SetActive(false);
        if (ShopCategory == 0)
        {
            if (Money >= ShopCarsPrice[ShopItem])
            {
                mPlayer.transform.parent = null;
                Vector3 position = new Vector3();
                Vector3 angles = new Vector3();
                if (mCar != null)
                {
                    position = mCar.transform.position;
                    angles = mCar.transform.eulerAngles;
                    Destroy(mCar.gameObject);
                }
                VehicleID = ShopItem;
                DecreaseMoney(ShopCarsPrice[ShopItem]);
                Transform vehicle = Instantiate(Vehicles[ShopItem]);
                mCar = vehicle.gameObject.GetComponent<Vehicle>();
                // A zero vector stands for "no old vehicle", so a vehicle exactly at the origin
                // also falls back to the player position.
                vehicle.position = position == Vector3.zero || !inCar ? mPlayer.transform.position : position;
                if (angles == Vector3.zero || !inCar)
                {
                    vehicle.transform.forward = mPlayer.transform.forward;
                }
                else
                {
                    vehicle.transform.eulerAngles = angles;
                }
                if (mCar.mCar != null)
                {
                    if (mCar.mCar.Colors == 1 && Color1 != -1)
                    {
                        mCar.mCar.mRenderer.material.color = mColors[Color1];
                    }
                    else if (mCar.mCar.Colors == 2)
                    {
                        if (Color1 != -1)
                        {
                            mCar.mCar.mRenderer.material.color = mColors[Color1];
                        }
                        if (Color2 != -1)
                        {
                            mCar.mCar.mRenderer.material.SetColor("_sColor", mColors[Color2]);
                        }
                    }
                }
                // Kept so that Flip can repaint the car when it rebuilds it.
                PermaColor1 = Color1;
                PermaColor2 = Color2;
                // Forced false so EnterVehicle takes its entering branch.
                inCar = false;
                EnterVehicle();
                CloseShop();
            }
            else
            {
                audioSource.PlayOneShot(Beep);
            }
        }
        else if (ShopCategory == 1)
        {
            if (Money >= ShopBikesPrice[ShopItem])
            {
                mPlayer.transform.parent = null;
                Vector3 position = new Vector3();
                Vector3 angles = new Vector3();
                if (mCar != null)
                {
                    position = mCar.transform.position;
                    angles = mCar.transform.eulerAngles;
                    Destroy(mCar.gameObject);
                }
                VehicleID = ShopItem;
                DecreaseMoney(ShopBikesPrice[ShopItem]);
                // Bikes sit after the 14 cars in Vehicles, so bike 1 is Vehicles[15]; VehicleID is
                // then set to that full index.
                Transform vehicle = Instantiate(Vehicles[ShopItem + 14]);
                VehicleID = ShopItem + 14;
                mCar = vehicle.gameObject.GetComponent<Vehicle>();
                vehicle.position = position == Vector3.zero || !inCar ? mPlayer.transform.position : position;
                if (angles == Vector3.zero || !inCar)
                {
                    vehicle.transform.forward = mPlayer.transform.forward;
                }
                else
                {
                    vehicle.transform.eulerAngles = angles;
                }
                inCar = false;
                EnterVehicle();
                CloseShop();
            }
            else
            {
                audioSource.PlayOneShot(Beep);
            }
        }
        else if (ShopCategory == 2)
        {
            if (Money >= ShopPlanesPrice[ShopItem])
            {
                mPlayer.transform.parent = null;
                Vector3 position = new Vector3();
                Vector3 angles = new Vector3();
                if (mCar != null)
                {
                    position = mCar.transform.position;
                    angles = mCar.transform.eulerAngles;
                    Destroy(mCar.gameObject);
                }
                VehicleID = ShopItem;
                PGPlane = ShopItem;
                DecreaseMoney(ShopPlanesPrice[ShopItem]);
                // Planes start at index 16, so plane 1 is Vehicles[17] and PGPlane becomes 1.
                Transform vehicle = Instantiate(Vehicles[ShopItem + 16]);
                VehicleID = ShopItem + 16;
                mCar = vehicle.gameObject.GetComponent<Vehicle>();
                vehicle.position = position == Vector3.zero || !inCar ? mPlayer.transform.position : position;
                if (angles == Vector3.zero || !inCar)
                {
                    vehicle.transform.forward = mPlayer.transform.forward;
                }
                else
                {
                    vehicle.transform.eulerAngles = angles;
                }
                inCar = false;
                EnterVehicle();
                CloseShop();
            }
            else
            {
                audioSource.PlayOneShot(Beep);
            }
        }
        else if (ShopCategory == 3)
        {
            if (Money >= ShopWeaponsPrice[ShopItem])
            {
                DecreaseMoney(ShopWeaponsPrice[ShopItem]);
                // The shop weapon index doubles as the index into Weapons and as the weapon ID.
                mPlayer.SetWeapon(Instantiate(Weapons[ShopItem]), ShopItem);
                mPlayer.hasWeapon = true;
                CloseShop();
            }
            else
            {
                // Shows the weapon preview again, since the holder was hidden at the start.
                WeaponHolder.gameObject.SetActive(true);
                audioSource.PlayOneShot(Beep);
            }
        }
    }

    public void OnShopRewarded()
    {
        pressButton();
        if (Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        // Only a finished view pays 15000; a skip or a failure pays nothing.
        switch (result)
        {
            case ShowResult.Finished:
                AddMoney(15000);
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }

    public void OnSettings()
    {
        Settings.SetActive(true);
        Menu.SetActive(false);
    }

    public void OnFollow()
    {
        Application.OpenURL("https://twitter.com/exampledev");
    }

    public void OnRate()
    {
        audioSource.PlayOneShot(Button);
        Application.OpenURL("market://details?id=com.example.freeroamcity");
    }

    public void OnShare()
    {
        takeScreenShotAndShare();
    }

    void takeScreenShotAndShare()
    {
        StartCoroutine(takeScreenshotAndSave());
    }

    IEnumerator takeScreenshotAndSave()
    {
        yield return new WaitForEndOfFrame();
        Texture2D screenImage = ShareImage;
        byte[] imageBytes = screenImage.EncodeToPNG();
        System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/FreeRoamCity");
        string path = Application.persistentDataPath + "/FreeRoamCity/Share.png";
        System.IO.File.WriteAllBytes(path, imageBytes);
        StartCoroutine(shareScreenshot(path));
    }

    IEnumerator shareScreenshot(string destination)
    {
        string ShareSubject = "Freeroam City";
        string shareLink = "I am playing #FreeroamCity #freeroam #online \nhttps://play.google.com/store/apps/details?id=com.example.freeroamcity";
        Debug.Log(destination);
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
            intent.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uri);
            intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareLink);
            intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), ShareSubject);
            intent.Call<AndroidJavaObject>("setType", "image/png");
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call("startActivity", intent);
        }
        yield return null;
    }
}
