// The game scene that the engine would load, built in code on the stand-in engine, with the frames,
// input and screen of the start. The art is a blank placeholder: materials and textures hold names only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Builds the whole game scene in code from placeholder objects, then drives it one frame at a time
/// from text commands and describes each result as text. The controller's private lists and flags
/// are read through Get, so the text shows what the player would see.
/// </summary>
public class GameScene
{
	/// <summary>
	/// The screen in pixels: 80 pixels a world unit, pixel (400, 240) is world (0, 0).
	/// </summary>
	public const int Width = 800, Height = 480;

	public GameController m_controller;
	public Camera m_camera;
	/// <summary>
	/// True from a down or move on a phone until the next up or cancel, so that Frame keeps adding
	/// a Stationary touch on frames in between.
	/// </summary>
	bool m_touching;

	/// <summary>
	/// Builds the scene, wakes it and runs its first frame.
	/// </summary>
	public static GameScene Build(RuntimePlatform platform)
	{
		// The engine keeps its objects, timers, input and played sounds in static fields. Without
		// this reset, a second Build would inherit the first scene's objects and pending Invokes.
		Engine.Reset();
		Application.platform = platform;
		GameScene scene = new GameScene();
		GameObject root = new GameObject("Scene");
		// While the root is inactive, Engine.Awake returns at once, so AddComponent wakes no
		// script before its fields are filled in below.
		root.SetActive(false);

		// Sitting at z -10 looking along +z, the camera sees everything placed at z -3 or -6 in
		// front of the background at z 0.
		scene.m_camera = Make(root, "Main Camera", "MainCamera", new Vector3(0, 0, -10), Vector3.one).AddComponent<Camera>();
		scene.m_camera.orthographicSize = 3;
		scene.m_camera.pixelWidth = Width;
		scene.m_camera.pixelHeight = Height;
		// Being 20 by 12 units, this box covers the whole 10 by 6 view, so a ray cast from any
		// screen point meets at least this collider.
		Box(Make(root, "Background", "Untagged", Vector3.zero, new Vector3(20, 12, 1)), false);
		Make(root, "BackWork", "Untagged", Vector3.zero, Vector3.one).AddComponent<BackWork>().atlasJSONs = new[] { "atlas" };

		GameObject controllerGO = Make(root, "GameController", "GameController", Vector3.zero, Vector3.one);
		// Screen reports this source's isPlaying as the music state.
		controllerGO.AddComponent<AudioSource>().clip = Clip("Music");
		GameController c = scene.m_controller = controllerGO.AddComponent<GameController>();
		c.m_healthSpeed = 0.25f;
		c.m_minXCreationOfPlane = -4.5f;
		c.m_maxXCreationOfPlane = 4.5f;
		c.m_minYCreationOfPlane = -4;
		c.m_maxYCreationOfPlane = 4;
		c.m_startPoint = Make(root, "StartPoint", "Untagged", new Vector3(0, 3.4f, -3), Vector3.one);
		// Tracing LookRotation with forward (0, -1, 0) and up (0, 0, -1) gives right (-1, 0, 0)
		// and up (0, 0, -1). The point's local +z therefore faces down the screen, and its local
		// +y faces the camera.
		c.m_startPoint.transform.rotation = Quaternion.LookRotation(new Vector3(0, -1, 0), -Vector3.forward);
		// Only this upper entry strip is kept on the controller. The lower one carries the same
		// tag and is found only by its tag.
		c.m_entryPoint = Trigger(root, "EntryPoint", new Vector3(0, 2.7f, -3), new Vector3(9, 0.2f, 1));
		Trigger(root, "EntryPoint", new Vector3(0, -2.7f, -3), new Vector3(9, 0.2f, 1));
		// At y 3.95 this strip lies just above the view, whose top edge is at y 3.
		Trigger(root, "OutsidePoint", new Vector3(0, 3.95f, -3), new Vector3(9, 0.1f, 1));
		Trigger(root, "CheckpointYellow1", new Vector3(-3, -1, -3), new Vector3(0.2f, 0.8f, 1));
		Trigger(root, "CheckpointYellow2", new Vector3(-2, -1, -3), new Vector3(0.2f, 0.8f, 1));
		c.m_exitPoint = Trigger(root, "EndPoint", new Vector3(3.5f, -2, -3), new Vector3(0.6f, 0.6f, 1));
		// At y -4.5 it lies wholly below the view's bottom edge at y -3.
		c.m_diePoint = Trigger(root, "DiePoint", new Vector3(3.5f, -4.5f, -3), new Vector3(2, 0.4f, 1));
		// The walls sit at x -5 and 5, exactly on the view's left and right edges.
		c.m_leftWall = Box(Make(root, "LeftWall", "Wall", new Vector3(-5, 0, -3), new Vector3(0.2f, 6, 1)), false);
		c.m_rightWall = Box(Make(root, "RightWall", "Wall", new Vector3(5, 0, -3), new Vector3(0.2f, 6, 1)), false);
		// The pumps are solid, but a plane's body is a trigger, so a plane touching a pump still
		// produces trigger messages: a pair needs only one trigger side.
		c.m_pumps = new[] {
			Box(Make(root, "Pump1", "PetrolPumpCollider", new Vector3(-2.5f, -2, -3), new Vector3(0.4f, 0.4f, 1)), false),
			Box(Make(root, "Pump2", "PetrolPumpCollider", new Vector3(2.5f, 2, -3), new Vector3(0.4f, 0.4f, 1)), false) };
		c.m_pauseButton = Button(root, "PauseButton", "pause");
		c.m_helpButton = Button(root, "HelpButton", "help");
		c.m_currentScoreTextMesh = Text(root, "CurrentScore");
		c.m_bestScoreTextMesh = Text(root, "BestScore");
		// This object starts inactive. Because it is tagged Effect, Screen lists it only while it
		// is active.
		c.m_newHighScoreTextMesh = Make(root, "NewHighScore", "Effect", new Vector3(0, 1, -6), Vector3.one);
		c.m_newHighScoreTextMesh.AddComponent<Animation>();
		c.m_newHighScoreTextMesh.SetActive(false);
		c.m_planesContainer = Make(root, "Planes", "Untagged", Vector3.zero, Vector3.one);
		c.m_dotsContainer = Make(root, "Dots", "Untagged", Vector3.zero, Vector3.one);

		// These are five prefabs, plane types 1 to 5, each out of the scene until instantiated.
		c.m_airoplanePrefabs = Enumerable.Range(1, 5).Select(i => Plane(i)).ToArray();
		c.m_redSpherePrefab = Visible(Make(null, "Dot", "Untagged", Vector3.zero, new Vector3(0.1f, 0.1f, 0.1f)), "dot");
		c.m_coinsPrefab = Visible(Make(null, "Coin", "Untagged", Vector3.zero, new Vector3(0.32f, 1, 0.32f)), "coin");
		SpriteSheetAnimation coin = c.m_coinsPrefab.AddComponent<SpriteSheetAnimation>();
		// The sprite animation receives the prefab renderer's own Material. Instantiate copies
		// references to objects outside the hierarchy as they are, so all coins share this one
		// Material.
		coin.material = c.m_coinsPrefab.renderer.sharedMaterial;
		coin.atlasFilePath = "atlas";
		coin.imageFileName = new[] { "coin1.png", "coin2.png", "coin3.png", "coin4.png" };
		coin.enableAnimation = true;
		coin.fps = 10;
		// These prefabs carry the Effect or Screen tag, so their clones appear in Screen's shown
		// list while active.
		c.m_fire1Prefab = Make(null, "Fire", "Effect", Vector3.zero, Vector3.one);
		c.m_pauseScreenPrefab = Make(null, "PauseScreen", "Screen", new Vector3(0, 0, -6), Vector3.one);
		c.m_helpScreenPrefab = Make(null, "HelpScreen", "Screen", new Vector3(0, 0, -6), Vector3.one);
		c.m_introductionScreenPrefab = Make(null, "IntroductionScreen", "Screen", new Vector3(0, 0, -7), Vector3.one);
		c.m_buttonAudioClip = Clip("Button");
		c.m_carHitsPumpAudioClip = Clip("CarHitsPump");
		c.m_carHitsCarAudioClip = Clip("CarHitsCar");
		c.m_getCoinsAudioClip = Clip("GetCoins");
		c.m_refillFuelAudioClip = Clip("RefillFuel");
		c.m_playApplauseAudioClip = Clip("Applause");
		c.m_hornSound1AudioClip = Clip("Horn1");
		c.m_hornSound2AudioClip = Clip("Horn2");

		// Activating the root sends Awake once to every script under it, now that all fields are
		// set. The prefabs made with a null parent stay asleep.
		root.SetActive(true);
		// Running a first frame lets Start and the first Update run, so the first Screen call
		// already shows the starting state.
		Engine.Frame(1f / 60);
		return scene;
	}

	/// <summary>
	/// A child of parent, or a prefab out of the scene when parent is null.
	/// </summary>
	static GameObject Make(GameObject parent, string name, string tag, Vector3 position, Vector3 scale)
	{
		GameObject go = parent == null ? GameObject.CreatePrefab(name) : new GameObject(name);
		go.tag = tag;
		// The parent is set before the local position and scale, so both end up relative to the
		// parent rather than being kept in world space.
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.localPosition = position;
		go.transform.localScale = scale;
		return go;
	}

	static GameObject Box(GameObject go, bool trigger)
	{
		// The collider's box is the object's unit box, scaled by the transform, so the scale
		// passed to Make is the collider's size.
		go.AddComponent<Collider>().isTrigger = trigger;
		return go;
	}

	/// <summary>
	/// The tag doubles as the name, so these triggers can be found by either.
	/// </summary>
	static GameObject Trigger(GameObject root, string tag, Vector3 position, Vector3 scale) { return Box(Make(root, tag, tag, position, scale), true); }

	static GameObject Visible(GameObject go, string materialName)
	{
		// Each call makes a new Material named after materialName, so no two objects share one
		// here.
		go.AddComponent<Renderer>().sharedMaterial = new Material { name = materialName };
		return go;
	}

	static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	static GameObject Button(GameObject root, string name, string image)
	{
		// The button's material is named after the object, for example PauseButton. Its two
		// textures are named after the image, for example pause1.png and pause2.png.
		GameObject go = Box(Visible(Make(root, name, "Button", Vector3.zero, new Vector3(0.8f, 0.8f, 1)), name), false);
		ButtonState state = go.AddComponent<ButtonState>();
		state.m_texture1 = new Texture2D(64, 64) { name = image + "1.png" };
		state.m_texture2 = new Texture2D(64, 64) { name = image + "2.png" };
		return go;
	}

	static TextMesh Text(GameObject root, string name)
	{
		GameObject go = Make(root, name, "Untagged", Vector3.zero, Vector3.one);
		TTextField field = go.AddComponent<TTextField>();
		field.m_main = go.AddComponent<TextMesh>();
		// Four shadow meshes become children of the field, each at the field's position with scale
		// 1.
		TextMesh[] shadows = Enumerable.Range(1, 4).Select(i => Make(go, "Shadow" + i, "Untagged", Vector3.zero, Vector3.one).AddComponent<TextMesh>()).ToArray();
		field.m_shadow1 = shadows[0];
		field.m_shadow2 = shadows[1];
		field.m_shadow3 = shadows[2];
		field.m_shadow4 = shadows[3];
		// Only the main mesh is returned, and Screen reads the score from its text.
		return field.m_main;
	}

	/// <summary>
	/// A plane type: its image, a health bar, a hidden ring, the near-miss trigger and the body trigger.
	/// </summary>
	static GameObject Plane(int type)
	{
		GameObject plane = Visible(Make(null, "AiroPlane" + type, "Untagged", Vector3.zero, new Vector3(0.48f, 1, 0.64f)), "plane" + type);
		SpriteSheet sheet = plane.AddComponent<SpriteSheet>();
		sheet.atlasFilePath = "atlas";
		sheet.imageFileName = new[] { "plane" + type + ".png" };
		Make(plane, "HealthBar", "Untagged", new Vector3(0, -0.5f, -0.6f), new Vector3(1, 0.1f, 0.1f));
		// The ring and the near-miss trigger share the size 2.5 by 2 relative to the plane. The
		// ring starts hidden, and Screen reports " ring" while it is active.
		GameObject ring = Make(plane, "Ring", "Untagged", Vector3.zero, new Vector3(2.5f, 1, 2));
		ring.SetActive(false);
		SphereColliderWork near = Box(Make(plane, "SphereCollider", "SphereCollider", Vector3.zero, new Vector3(2.5f, 1, 2)), true).AddComponent<SphereColliderWork>();
		// This reference points inside the prefab, so Instantiate rewires it to the clone's own
		// ring.
		near.m_ring = ring;
		near.m_hornSound1AudioClip = Clip("Horn1");
		near.m_hornSound2AudioClip = Clip("Horn2");
		GameObject body = Box(Make(plane, "Player", "Player", Vector3.zero, Vector3.one), true);
		// Both body scripts point at the prefab root, and each clone gets pointers to its own root
		// instead.
		body.AddComponent<PlayerCollider>().m_plane = plane;
		body.AddComponent<PlayerCheckpointCollider>().m_plane = plane;
		return plane;
	}

	/// <summary>
	/// Reads a field of a script or of the game's own records, private or not, as an inspector shows it.
	/// </summary>
	public static T Get<T>(object target, string field)
	{
		// Instance fields are searched whether public or not. The cast fails if the field's value
		// is not a T.
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
	}

	/// <summary>
	/// The planes in play: flying or waiting, landing, and leaving.
	/// </summary>
	public IEnumerable<object> Planes()
	{
		// The three lists are concatenated in this order, so Screen prints flying planes first,
		// then landing ones, then leaving ones.
		return new[] { "m_planes", "m_planesLanding", "m_planesDying" }.SelectMany(list => Get<IList>(m_controller, list).Cast<object>());
	}

	/// <summary>
	/// For example, the start point at world (0, 3.4) maps to screen x (0 / 5 + 1) * 400 = 400 and
	/// y (3.4 / 3 + 1) * 240 ≈ 512, above the 480-pixel top.
	/// </summary>
	public Vector3 ToScreen(GameObject go) { return m_camera.WorldToScreenPoint(go.transform.position); }

	/// <summary>
	/// Runs one command; false for one it does not know.
	/// </summary>
	public bool Do(string line)
	{
		// A null separator splits on any whitespace, and dropping empty entries lets extra spaces
		// pass.
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		float a = 0, b = 0;
		// Both coordinates are parsed here once, for down, move and up, and only when there are
		// exactly two numbers.
		bool numbers = words.Length == 3 && Number(words[1], out a) && Number(words[2], out b);
		switch (words.Length == 0 ? "" : words[0])
		{
			case "wait":
				if (words.Length != 2 || !Number(words[1], out a))
					return false;
				// Waiting counts frames at 60 a second, rounded. For example, "wait 0.5" runs 30
				// frames and "wait 0" runs none.
				for (int i = 0; i < Math.Round(a * 60); i++)
					Frame(null);
				return true;
			case "down":
			case "move":
			case "up":
				if (!numbers)
					return false;
				// The position persists after the frame, but the down and up flags hold for this
				// one frame only, because Engine.Frame clears them afterwards.
				Input.mousePosition = new Vector3(a, b, 0);
				Input.mouseButtonDown = words[0] == "down";
				Input.mouseButtonUp = words[0] == "up";
				Frame(words[0] == "down" ? TouchPhase.Began : words[0] == "move" ? TouchPhase.Moved : TouchPhase.Ended);
				return true;
			case "cancel":
				if (words.Length != 1)
					return false;
				// On a desktop platform this is just a plain frame, since Frame adds touches only
				// on Android and iPhone.
				Frame(TouchPhase.Canceled);
				return true;
			case "key":
				KeyCode key;
				// Parsing is case-sensitive and accepts only names the KeyCode enum defines.
				if (words.Length != 2 || !Enum.TryParse(words[1], out key))
					return false;
				Input.keysDown.Add(key);
				Frame(null);
				return true;
			case "resume":
				// No frame runs for resume or sound. Every active object tagged Screen is hidden
				// before the controller continues.
				foreach (GameObject screen in GameObject.FindGameObjectsWithTag("Screen"))
					screen.SetActive(false);
				m_controller.ContinueFromPausedState();
				return true;
			case "sound":
				if (words.Length != 2 || (words[1] != "on" && words[1] != "off"))
					return false;
				SoundManager.SetSoundEnabled(words[1] == "on");
				m_controller.WorkOnBackgroundSound();
				return true;
		}
		return false;
	}

	/// <summary>
	/// The invariant culture makes "1.5" parse the same on any machine locale.
	/// </summary>
	static bool Number(string word, out float value) { return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value); }

	/// <summary>
	/// One frame at 60 a second. On a phone the mouse's position arrives as the first touch, held
	/// (Stationary) between a press and its release.
	/// </summary>
	void Frame(TouchPhase? phase)
	{
		// For example, a down sends a Began touch and sets m_touching. Each waited frame then
		// sends a Stationary touch at the same position. An up sends Ended and clears the flag,
		// after which frames carry no touch.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (phase != null || m_touching)
				Input.touches.Add(new Touch { phase = phase ?? TouchPhase.Stationary, position = Input.mousePosition });
			if (phase != null)
				m_touching = phase == TouchPhase.Began || phase == TouchPhase.Moved;
		}
		Engine.Frame(1f / 60);
	}

	/// <summary>
	/// What the screen would show now; the sounds are those played since the last call.
	/// </summary>
	public string Screen()
	{
		StringBuilder s = new StringBuilder();
		// The header line holds the current score, the best score and, while m_bPause is set,
		// "paused".
		s.AppendLine(m_controller.m_currentScoreTextMesh.text + "   " + m_controller.m_bestScoreTextMesh.text + (Get<bool>(m_controller, "m_bPause") ? "   paused" : ""));
		foreach (object plane in Planes())
		{
			GameObject go = Get<GameObject>(plane, "m_planeGO");
			Vector3 p = ToScreen(go);
			int dots = Get<IList>(plane, "m_points").Count;
			// Landing is checked before leaving. A plane in neither list with no dots and no
			// auto-move is shown as blinking, and otherwise as flying.
			string state = Get<IList>(m_controller, "m_planesLanding").Contains(plane) ? "landing"
				: Get<IList>(m_controller, "m_planesDying").Contains(plane) ? "leaving"
				: dots == 0 && !Get<bool>(plane, "m_bAutoMove") ? "blinks" : "flies";
			s.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} at ({1:F0}, {2:F0}) health {3:F2} dots {4} {5}{6}", go.name, p.x, p.y,
				Get<GameObject>(plane, "m_healthBar").transform.localScale.x, dots, state, go.transform.Find("Ring").gameObject.activeSelf ? " ring" : ""));
		}
		// Only active objects in the scene are found, so hidden screens and uncloned prefabs are
		// left out.
		List<string> shown = GameObject.FindGameObjectsWithTag("Screen").Concat(GameObject.FindGameObjectsWithTag("Effect")).Select(o => o.name).ToList();
		int coins = Get<IList>(m_controller, "m_coins").Count;
		if (coins > 0)
			shown.Add(coins + " coins");
		if (shown.Count > 0)
			s.AppendLine("shown: " + string.Join(", ", shown));
		if (AudioSource.played.Count > 0)
			s.AppendLine("sounds: " + string.Join(", ", AudioSource.played.Select(clip => clip.name)));
		// Clearing the list here means each call reports only the sounds played since the previous
		// call.
		AudioSource.played.Clear();
		s.AppendLine("music " + (m_controller.GetComponent<AudioSource>().isPlaying ? "on" : "off"));
		// This stays null until Application.LoadLevel is called, and then it keeps the last name
		// requested.
		if (Application.loadedLevelName != null)
			s.AppendLine("level loaded: " + Application.loadedLevelName);
		return s.ToString();
	}
}
