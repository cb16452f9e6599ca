// The engine's part, for the start and the tests: the game's scene made in code on the engine
// stand-in (no scene file; art and sound are blank placeholders), and the host's commands that
// stand for the player's touches, keyboard and keys.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene in code, then drives it. The constructor creates every GameObject and
/// fills Main's public fields with them. Do turns one text line into a method call, a UI event or a
/// wait. Show prints what Main has on screen. Program makes one Scene and calls Do for each input
/// line.
/// </summary>
public class Scene
{
	public readonly Main Main;
	/// <summary>
	/// These are kept as fields so that Do and other callers can reach the joystick, camera panel,
	/// wall, props, ramp trigger and LOD helper directly, without searching the hierarchy.
	/// </summary>
	public readonly JoyStick Stick;
	public readonly UIRotate Look;
	public readonly Transform Wall;
	public readonly Fallout[] Props;
	public readonly ForceThrower Ramp;
	public readonly FakeLOD Lod;
	/// <summary>
	/// Parent of every template: characters, vehicles, weapons, shop stands and the spark. It is
	/// switched off on its own too, so it stays inactive after the root wakes. Templates are only
	/// copied from, as Networker does for other players' characters.
	/// </summary>
	readonly Transform prefabs;

	public Scene(string server, int port, string dataPath)
	{
		Host.Reset();
		// Program passes the full path of --data, which defaults to "data". It is set before any
		// script wakes at the end of the constructor.
		Application.persistentDataPath = dataPath;
		// Everything is made under an inactive root, then woken at once, as a loaded scene is.
		Transform root = Make("Scene", null, Vector3.zero);
		root.gameObject.SetActive(false);
		prefabs = Make("Prefabs", root, Vector3.zero);
		prefabs.gameObject.SetActive(false);

		Transform cam = Make("Main Camera", root, new Vector3(0, 3, -10));
		cam.gameObject.AddComponent<Camera>();
		cam.gameObject.AddComponent<AudioSource>().clip = new AudioClip("money");
		Follow follow = cam.gameObject.AddComponent<Follow>();
		follow.Speed = follow.LerpAngle = 5;
		follow.SetForChar();
		Main m = Main = cam.gameObject.AddComponent<Main>();
		// Networker must share this object with Main. Its Awake fetches Main with GetComponent
		// into the static mMain, which Player reaches as Networker.mMain.
		Networker net = cam.gameObject.AddComponent<Networker>();
		net.Host = server;
		net.Port = port;

		// Menus and HUD
		Transform ui = Make("Canvas", root, Vector3.zero, true);
		// Panels are active unless told otherwise. So at wake-up the menu and its server list
		// show, while Settings, the input window, Choose and the game HUD stay hidden.
		m.Menu = Panel("Menu", ui);
		m.bane = Label("bane", m.Menu);
		m.ServerList = Panel("ServerList", m.Menu.transform);
		// There are two server entries, each with a Players label as its first child. Networker
		// writes the counts from a syn reply into child 0 of each entry, and Show reads them back
		// from child 0. That label must therefore stay first.
		m.Servers = new[] { Panel("Server0", m.ServerList.transform), Panel("Server1", m.ServerList.transform) };
		foreach (GameObject s in m.Servers)
			Label("Players", s);
		m.AllPlayers = Label("AllPlayers", m.ServerList);
		m.Ping = Label("Ping", m.ServerList);
		m.Server = Panel("Server", m.Menu.transform);
		m.Dis = Panel("Dis", m.Menu.transform, false);
		m.RecServer = Label("RecServer", m.Menu);
		m.RecServer2 = Label("RecServer2", m.Menu);
		m.serverCounter = Label("serverCounter", m.Menu);
		m.Settings = Panel("Settings", ui, false);
		m.GraphicsOn = Label("GraphicsOn", m.Settings);
		m.ShadowOn = Label("ShadowOn", m.Settings);
		m.LODONTEXT = Label("LODONTEXT", m.Settings);
		m.Shadow = Panel("Shadow", m.Settings.transform).AddComponent<Slider>();
		m.Vis = Panel("Vis", m.Settings.transform).AddComponent<Slider>();
		m.InputWindow = Panel("InputWindow", ui, false);
		m.Field = Panel("Field", m.InputWindow.transform).AddComponent<InputField>();
		m.Choose = Panel("Choose", ui, false);

		m.GameInterface = Panel("GameInterface", ui, false);
		Transform hud = m.GameInterface.transform;
		m.ChatBox = Label("ChatBox", m.GameInterface);
		m.ChatOn = true;
		m.Health = Panel("Health", hud).AddComponent<Image>();
		m.PlayerCount = Label("PlayerCount", m.GameInterface);
		m.cfirst = Label("cfirst", m.GameInterface);
		m.csecond = Label("csecond", m.GameInterface);
		m.cthird = Label("cthird", m.GameInterface);
		m.Shop = Panel("Shop", hud);
		m.FootControlls = Panel("FootControlls", hud);
		m.ScopeButton = Panel("ScopeButton", m.FootControlls.transform, false);
		m.EnterVehicleButton = Panel("EnterVehicleButton", m.FootControlls.transform, false);
		m.CarControlls = Panel("CarControlls", hud, false);
		m.slider = Panel("slider", m.CarControlls.transform).AddComponent<Slider>();
		m.slider.value = 0.279f;
		m.PlaneControlls = Panel("PlaneControlls", hud, false);
		m.FireScopeButton = Panel("FireScopeButton", hud, false);
		m.JoyBack = Panel("JoyBack", hud);
		m.JoyBack.transform.localPosition = new Vector3(150, 150, 0);
		m.JoyBack.AddComponent<Image>();
		Stick = m.JoyBack.AddComponent<JoyStick>();
		Panel("Knob", m.JoyBack.transform).AddComponent<Image>();
		Look = Panel("CameraPanel", hud).AddComponent<UIRotate>();
		Look.mFollow = follow;
		// The second money label belongs to the shop menu, which is not made yet. Its slot starts
		// null and is filled once ShopMenu exists.
		m.Moneys = new[] { Label("Money", m.GameInterface), null };
		m.Ammos = new[] { Label("Ammo", m.FootControlls) };

		m.ShopMenu = Panel("ShopMenu", ui, false);
		m.ShopPrice = Label("ShopPrice", m.ShopMenu);
		m.Moneys[1] = Label("ShopMoney", m.ShopMenu);
		m.RewardButton = Panel("RewardButton", m.ShopMenu.transform);
		m.ColorPicker = Panel("ColorPicker", m.ShopMenu.transform, false);
		m.mColors = new[] { new Color(1, 0, 0), new Color(0, 0, 1), new Color(1, 1, 0), new Color(0, 0, 0) };
		m.FirstColor = Panel("FirstColor", m.ColorPicker.transform);
		m.FirstColor.AddComponent<Image>().color = m.mColors[0];
		// A click calls Main.OnColorPick(0), matching index 0 of mColors, the red swatch.
		m.FirstColor.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => m.OnColorPick(0));
		m.mColor11 = Panel("mColor11", m.ShopMenu.transform);
		m.mColor1 = m.mColor11.AddComponent<Image>();
		m.mColor22 = Panel("mColor22", m.ShopMenu.transform);
		m.mColor2 = m.mColor22.AddComponent<Image>();
		m.SelectedColors = new[] { Panel("Selected1", m.ShopMenu.transform), Panel("Selected2", m.ShopMenu.transform) };

		m.Police = new AudioClip("police");
		m.Beep = new AudioClip("beep");
		m.Button = new AudioClip("button");
		m.CarSwitchSound = new AudioClip("carswitch");
		m.CheckPointSound = new AudioClip("checkpoint");
		m.ShareImage = new Texture2D(64, 64);

		// Cameras and shop stands
		m.SpawnCam = Make("SpawnCam", root, new Vector3(20, 1.5f, -24)).gameObject;
		m.ChoosePoint = Make("ChoosePoint", root, new Vector3(20, 0, -20)).gameObject;
		m.ShopCam = Make("ShopCam", root, new Vector3(1000, 2, 995)).gameObject;
		m.ShopCam.AddComponent<Camera>();
		m.ShopCam.SetActive(false);
		m.ScopeCam = Make("ScopeCam", root, Vector3.zero).gameObject;
		Make("ScopeCamera", m.ScopeCam.transform, Vector3.zero).gameObject.AddComponent<Camera>().enabled = false;
		m.ScopeCam.SetActive(false);
		m.CarHolder = Make("CarHolder", root, new Vector3(1000, 0, 1000));
		m.BikeHolder = Make("BikeHolder", root, new Vector3(1010, 0, 1000));
		m.PlaneHolder = Make("PlaneHolder", root, new Vector3(1020, 0, 1000));
		m.WeaponHolder = Make("WeaponHolder", root, new Vector3(1030, 0, 1000));
		m.WeaponHolderItems = new[] { Make("Stand", m.WeaponHolder, Vector3.zero).gameObject };

		// Prefabs
		m.Characters = new[] { Character("Character0"), Character("Character1") };
		Transform spark = Make("Spark", prefabs, Vector3.zero);
		spark.gameObject.AddComponent<DeadParticle>().Life = 1;
		// These are nineteen templates in a fixed order. Indices 0 to 13 are Car0 to Car13, 14 to
		// 15 are Bike0 and Bike1, and 16 to 18 are Plane0 to Plane2, each getting i % 3 as Colors.
		// For example, i = 15 gives Bike1, a bike with Colors 0. The 14, 2 and 3 price entries
		// below match these groups.
		m.Vehicles = new Transform[19];
		for (int i = 0; i < 19; i++)
			m.Vehicles[i] = VehiclePrefab(i < 14 ? "Car" + i : i < 16 ? "Bike" + (i - 14) : "Plane" + (i - 16),
				i < 14 ? Vehicle.VehicleType.Car : i < 16 ? Vehicle.VehicleType.Bike : Vehicle.VehicleType.Plane, i % 3, spark);
		// Rifle comes first and Sniper second, matching Player's WeaponID (0 auto rifle, 1 sniper)
		// and ShopWeaponsPrice.
		m.Weapons = new[] { Make("Rifle", prefabs, new Vector3(0.2f, 0.5f, 0.2f)), Make("Sniper", prefabs, new Vector3(0.2f, 0.5f, 0.2f)) };
		m.ShopBikes = new[] { Stand("ShopBike0"), Stand("ShopBike1") };
		m.ShopPlanes = new[] { Stand("ShopPlane0"), Stand("ShopPlane1"), Stand("ShopPlane2") };
		m.ShopWeapons = new[] { Stand("ShopRifle"), Stand("ShopSniper") };
		// Range(1, 14) times 1000 gives 1000, 2000, up to 14000, one price per car template.
		m.ShopCarsPrice = Enumerable.Range(1, 14).Select(i => i * 1000).ToArray();
		m.ShopBikesPrice = new[] { 3000, 5000 };
		m.ShopPlanesPrice = new[] { 20000, 30000, 50000 };
		m.ShopWeaponsPrice = new[] { 2000, 5000 };

		// The world
		Box("Ground", root, new Vector3(0, -0.5f, 0), new Vector3(600, 1, 600));
		m.SpawnPoints = new[] { Make("Spawn0", root, Vector3.zero), Make("Spawn1", root, new Vector3(3, 0, 0)) };
		Wall = Box("Wall", root, new Vector3(0, 1, 60), new Vector3(20, 2, 1)).transform;
		Props = new Fallout[3];
		for (int i = 0; i < 3; i++)
		{
			BoxCollider prop = Box("Prop" + i, root, new Vector3(-10 - 3 * i, 0.5f, 15), Vector3.one);
			// The props at x -10, -13 and -16 are kinematic, so physics does not move them on its
			// own. Vehicle.OnCollisionEnter calls activatenow on any Fallout it hits.
			prop.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			Props[i] = prop.gameObject.AddComponent<Fallout>();
		}
		Transform ramp = Make("Ramp", root, new Vector3(15, 0, 15));
		ramp.eulerAngles = new Vector3(-20, 0, 0);
		// The trigger is a child of the ramp, which is tilted -20 degrees about x. It tilts with
		// the ramp, and its 0.5 offset is along the ramp's own up.
		BoxCollider thrower = Box("Thrower", ramp, new Vector3(0, 0.5f, 0), new Vector3(4, 1, 4));
		thrower.isTrigger = true;
		Ramp = thrower.gameObject.AddComponent<ForceThrower>();
		Ramp.Force = 600;
		Ramp.PForce = 300;
		Ramp.Stopper = true;
		Ramp.StopForce = 0.5f;
		Make("Skidmaker", root, Vector3.zero).gameObject.AddComponent<Skidmarks>();
		Make("Sun", root, new Vector3(0, 50, 0)).gameObject.AddComponent<Light>();
		m.Snow = Make("Snow", root, Vector3.zero).gameObject;
		m.Snow.SetActive(false);
		m.Deathrun = Make("Deathrun", root, new Vector3(-100, 0, -100));
		m.DeathrunOP = Make("DeathrunOP", root, new Vector3(-100, 0, -90));
		m.Derpy = Make("Derpy", root, new Vector3(60, 0, 60)).gameObject;
		m.DerpySpawns = Enumerable.Range(0, 3).Select(i => Make("DerpySpawn" + i, root, new Vector3(60 + 3 * i, 0.3f, 60)).gameObject).ToArray();
		m.RaceSpawns = Enumerable.Range(0, 3).Select(i => Make("RaceSpawn" + i, root, new Vector3(100 + 3 * i, 0.3f, -60)).gameObject).ToArray();
		// The race spawns are at x 100, 103 and 106, with z -60. This block is 12 wide and centred
		// on x 103, so it spans 97 to 109 just ahead at z -55. It closes the track until RaceBlock
		// lowers it by 3 after its delay. The finish trigger lies at z -10.
		m.mRaceBlock = Box("RaceBlock", root, new Vector3(103, 1, -55), new Vector3(12, 2, 1)).gameObject.AddComponent<RaceBlock>();
		BoxCollider finish = Box("FinishLine", root, new Vector3(103, 1, -10), new Vector3(12, 2, 1));
		finish.isTrigger = true;
		finish.gameObject.AddComponent<FinishLine>();
		Transform arena = Make("FalloutArena", root, new Vector3(0, 120, -200));
		m.mFallout = arena.gameObject.AddComponent<RealFallout>();
		m.mFallout.Tiles = Enumerable.Range(0, 9).Select(i =>
		{
			// The grid formula x = i % 3 * 2 - 2, z = i / 3 * 2 - 2 gives -2, 0 or 2 on each axis.
			// Tile 4 is the centre, and the 2 by 2 tiles meet edge to edge in a 6 by 6 floor. Each
			// tile is kinematic so that RealFallout can drop it by turning kinematic off.
			BoxCollider tile = Box("Tile" + i, arena, new Vector3(i % 3 * 2 - 2, 0, i / 3 * 2 - 2), new Vector3(2, 0.2f, 2));
			Rigidbody body = tile.gameObject.AddComponent<Rigidbody>();
			body.isKinematic = true;
			return body;
		}).ToArray();
		arena.gameObject.SetActive(false);
		// The spawns at x -2, 0 and 2 stand over tiles 3, 4 and 5, the middle row. Their height of
		// 120.1 is the tiles' top face: 120 plus half of 0.2.
		m.FalloutSpawns = Enumerable.Range(0, 3).Select(i => Make("FalloutSpawn" + i, root, new Vector3(2 * i - 2, 120.1f, -200))).ToArray();
		Transform[] trees = Enumerable.Range(0, 3).Select(i => Box("Tree" + i, root, new Vector3(-30, 1, 40 + 60 * i), new Vector3(1, 2, 1)).transform).ToArray();
		Lod = Make("LOD", cam, Vector3.zero).gameObject.AddComponent<FakeLOD>();
		Lod.List = trees;
		// The LOD helper rides on the camera and gets the three trees at z 40, 100 and 160. Each
		// tree's distance is 6400, which is 80 times 80.
		Lod.Distances = trees.Select(t => 80f * 80f).ToArray();

		// Scripts wake only now, so every reference assigned above is already in place when they
		// start. The prefab templates and the panels made inactive stay asleep.
		root.gameObject.SetActive(true);
	}

	static Transform Make(string name, Transform parent, Vector3 position, bool ui = false)
	{
		// UI objects get a RectTransform from the start.
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		// Passing false keeps local values, so position is relative to the parent, or to the world
		// when parent is null.
		go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		return go.transform;
	}

	static GameObject Panel(string name, Transform parent, bool active = true)
	{
		GameObject go = Make(name, parent, Vector3.zero, true).gameObject;
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// The Text sits on its own child panel named after the label. A label's GameObject is
	/// therefore a child of parent, not parent itself.
	/// </summary>
	static Text Label(string name, GameObject parent) => Panel(name, parent.transform).AddComponent<Text>();

	static BoxCollider Box(string name, Transform parent, Vector3 position, Vector3 size)
	{
		BoxCollider box = Make(name, parent, position).gameObject.AddComponent<BoxCollider>();
		box.size = size;
		return box;
	}

	Transform Character(string name)
	{
		Transform c = Make(name, prefabs, Vector3.zero);
		c.gameObject.AddComponent<Rigidbody>();
		CapsuleCollider capsule = c.gameObject.AddComponent<CapsuleCollider>();
		// The capsule runs from y 0 to 1, so the transform sits at the feet. Player's ground ray,
		// from 0.1 up and reaching 0.2 down, and its shots from 0.4 up are measured from there.
		capsule.center = new Vector3(0, 0.5f, 0);
		capsule.radius = 0.25f;
		capsule.height = 1;
		c.gameObject.AddComponent<Player>();
		return c;
	}

	Transform Stand(string name)
	{
		Transform s = Make(name, prefabs, Vector3.zero);
		Make("Model", s, Vector3.zero);
		return s;
	}

	/// <summary>
	/// Planes get a flat box, light drag and a Plane script. Cars and bikes get a Car with a body
	/// collider, wheels, sounds and fixed handling values. Bikes also get a seat 0.35 up, where
	/// Player puts its rider. Every kind ends with Vehicle, whose Awake looks up the Car or Plane
	/// added here.
	/// </summary>
	Transform VehiclePrefab(string name, Vehicle.VehicleType type, int colors, Transform spark)
	{
		Transform v = Make(name, prefabs, Vector3.zero);
		Rigidbody body = v.gameObject.AddComponent<Rigidbody>();
		if (type == Vehicle.VehicleType.Plane)
		{
			body.drag = 0.3f;
			body.angularDrag = 2;
			v.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 0.3f, 1.5f);
			v.gameObject.AddComponent<Plane>();
		}
		else
		{
			body.drag = 3;
			body.angularDrag = 5;
			Car car = v.gameObject.AddComponent<Car>();
			float w = type == Vehicle.VehicleType.Bike ? 0.05f : 0.25f;
			BoxCollider shell = Box("Body", v, new Vector3(0, 0.05f, 0), new Vector3(2 * w, 0.25f, 1));
			shell.gameObject.layer = 30;
			car.layerMask = 30;
			car.mRenderer = shell.gameObject.AddComponent<Renderer>();
			car.Colors = colors;
			// The half-width w is 0.25 for cars and 0.05 for bikes, and wheels sit at x of -w or w
			// and z of -0.35 or 0.35. For a car, wheel 0 is at (-0.25, 0, -0.35) and wheel 3 at
			// (0.25, 0, 0.35).
			car.Wheels = Enumerable.Range(0, 4).Select(i => Make("Wheel" + i, v, new Vector3(i % 2 == 0 ? -w : w, 0, i < 2 ? -0.35f : 0.35f))).ToArray();
			car.ShadowPlane = Make("Shadow", v, Vector3.zero);
			car.Center = Make("Center", v, new Vector3(0, -0.05f, 0));
			car.mEngine = Sound("Engine", v, "engine");
			car.mDrift = Sound("Drift", v, "drift");
			car.mNitro = Sound("Nitro", v, "nitro");
			// Base gets no clip, because Sound leaves the clip unset for null.
			car.mBase = Sound("Base", v, null);
			car.mCollision = new AudioClip("crash");
			car.mSplash = new AudioClip("splash");
			car.mNitroStart = new AudioClip("nitrostart");
			car.mSpark = spark;
			car.cSteer = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.4f));
			car.cSlip = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
			car.SuspensionLength = 0.3f;
			car.SuspensionForce = 12;
			car.Acceleration = 10;
			car.SlipMax = 0.3f;
			car.SlipMaxMax = 0.6f;
			car.SkidFxMin = 0.3f;
			car.SkidMaxIn = 5;
			car.GasLerp = 1;
			if (type == Vehicle.VehicleType.Bike)
				v.gameObject.AddComponent<Bike>().Seat = Make("Seat", v, new Vector3(0, 0.35f, 0));
		}
		v.gameObject.AddComponent<Vehicle>().vehicle = type;
		return v;
	}

	static AudioSource Sound(string name, Transform parent, string clip)
	{
		AudioSource s = Make(name, parent, Vector3.zero).gameObject.AddComponent<AudioSource>();
		if (clip != null)
			s.clip = new AudioClip(clip);
		return s;
	}

	/// <summary>
	/// Uses invariant culture, so "0.5" parses the same in any locale. A malformed number throws,
	/// and Program prints it as an error.
	/// </summary>
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>Carries out one host command and gives back how long to run the game after it.</summary>
	public float Do(string line)
	{
		// The first word picks the command. rest is everything after the first space, and a holds
		// rest split on spaces, with empty pieces dropped. An empty line falls through to unknown
		// command.
		string[] w = line.Trim().Split(' ', 2);
		string rest = w.Length > 1 ? w[1] : "";
		string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
		case "press":
			// Calls the public Main method named by the first word, converting each later word to
			// the matching parameter type in order. For example, "press JoinDerpy 1" calls
			// JoinDerpy(1). An unknown name gives a null method and so an exception. Exceptions
			// thrown inside the method arrive wrapped, so Program prints the inner message.
			MethodInfo method = typeof(Main).GetMethod(a[0]);
			method.Invoke(Main, method.GetParameters().Select((p, i) => Convert.ChangeType(a[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
			break;
		case "type":
			// If an on-screen keyboard is open, the text goes to it and it is marked done;
			// otherwise it fills the input field. rest keeps inner spaces, so "type hello there"
			// sets "hello there".
			if (Main.keyboard != null)
			{
				Main.keyboard.text = rest;
				Main.keyboard.done = true;
			}
			else
				Main.Field.text = rest;
			break;
		case "set":
			((Slider)typeof(Main).GetField(a[0]).GetValue(Main)).value = F(a[1]);
			break;
		case "stick":
			if (!Stick.gameObject.activeInHierarchy)
				break;
			// With fewer than two numbers the stick is let go. Otherwise the drag point is the
			// stick's position plus the offset, so "stick 0 50" pushes it 50 units up.
			if (a.Length < 2)
				Stick.OnPointerUp(new PointerEventData());
			else
				Stick.OnDrag(new PointerEventData { position = (Vector2)Stick.transform.position + new Vector2(F(a[0]), F(a[1])) });
			break;
		case "look":
			if (Look.gameObject.activeInHierarchy)
				Look.OnDrag(new PointerEventData { delta = new Vector2(F(a[0]), F(a[1])) });
			break;
		case "key":
			// Only escape is handled; any other key does nothing.
			if (rest == "escape")
				Input.Release(KeyCode.Escape);
			break;
		case "wait":
			// This is the only command returning more than 0. Program holds later lines until that
			// many seconds of game time have passed.
			return F(a[0]);
		case "show":
			Console.Write(Show());
			break;
		default:
			Console.WriteLine("unknown command: " + line);
			break;
		}
		return 0;
	}

	/// <summary>The screen: what is shown, the texts on it, HP, where the player is, and the sounds since the last show.</summary>
	public string Show()
	{
		StringBuilder s = new StringBuilder();
		FieldInfo[] fields = typeof(Main).GetFields();
		// Lists public Main fields whose GameObject exists and is active in the hierarchy, so a
		// panel under a hidden parent is left out.
		s.AppendLine("shown: " + string.Join(" ", fields.Where(f => f.GetValue(Main) is GameObject g && g && g.activeInHierarchy).Select(f => f.Name)));
		foreach (FieldInfo f in fields)
			foreach (Text t in f.GetValue(Main) as Text[] ?? new[] { f.GetValue(Main) as Text })
				if (t && t.gameObject.activeInHierarchy && t.text != "")
					s.AppendLine(f.Name + ": " + t.text);
		if (Main.ServerList.activeInHierarchy)
			s.AppendLine("Servers: " + string.Join(" ", Main.Servers.Select(g => g.transform.GetChild(0).GetComponent<Text>().text)));
		s.AppendLine("HP: " + Main.HP);
		if (Main.mPlayer)
			s.AppendLine((Main.inCar ? "in the vehicle" : "on foot at " + Main.mPlayer.transform.position)
				+ (Main.mCar ? "; " + Main.mCar.vehicle + " at " + Main.mCar.transform.position : ""));
		s.AppendLine("sounds: " + string.Join(" ", Host.Sounds));
		// The sound list is cleared after reading, so each show lists only sounds since the
		// previous one.
		Host.Sounds.Clear();
		return s.ToString();
	}
}
