// The host's part, standing in for the engine's player: it builds the game's scene as the engine
// would load it, runs 60 frames a second and takes typed commands (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host
{
	/// <summary>
	/// Bit positions in the culling masks: the main camera leaves out both layers, the UI camera
	/// draws only UILayer.
	/// </summary>
	const int UILayer = 5, ScrollLayer = 31;

	/// <summary>
	/// Set by Build and read by Rope and Screen, so Build must come first.
	/// </summary>
	static Transform uiRoot;
	static Camera uiCamera;
	static Animator ropeAnimator;
	static AudioSource music;
	static Transform pet;
	static GameObject scoreBox;
	/// <summary>
	/// The pet's starting height; a pet above it counts as in the air.
	/// </summary>
	static float ground;

	/// <summary>
	/// A unit square centred on the origin; each UV is its vertex plus one half.
	/// </summary>
	static Mesh Quad()
	{
		return new Mesh {
			vertices = new[] { new Vector3(-.5f, -.5f, 0), new Vector3(.5f, .5f, 0), new Vector3(.5f, -.5f, 0), new Vector3(-.5f, .5f, 0) },
			uv = new[] { new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 1) },
		};
	}

	/// <summary>A 4 by 4 grid for nine-slice images, its four corners first.</summary>
	static Mesh NineSliceGrid()
	{
		float[] steps = { -.5f, -1f / 6, 1f / 6, .5f };
		var corners = Quad().vertices;
		// Of the 16 grid points, this keeps the 12 that are not corners, as the corners already
		// come first from Quad.
		var inner = steps.SelectMany(y => steps.Select(x => new Vector3(x, y, 0))).Where(p => Math.Abs(p.x) < .5f || Math.Abs(p.y) < .5f);
		var vertices = corners.Concat(inner).ToArray();
		// Same half offset as Quad: grid point (-1/6, .5) gets UV (1/3, 1).
		return new Mesh { vertices = vertices, uv = vertices.Select(v => new Vector2(v.x + .5f, v.y + .5f)).ToArray() };
	}

	/// <summary>
	/// Objects start inactive; Build turns them on once their components are set.
	/// </summary>
	static GameObject Make(string name, int layer = 0)
	{
		var go = new GameObject(name) { layer = layer };
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Filter and collider share one mesh, so a raycast hits the image where its mesh lies.
	/// </summary>
	static GameObject ImagePrefab(string name, Mesh mesh)
	{
		var go = Make(name, UILayer);
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>();
		go.AddComponent<MeshCollider>().sharedMesh = mesh;
		return go;
	}

	static T Add<T>(string name, int layer = 0) where T : Component, new() { return Make(name, layer).AddComponent<T>(); }

	/// <summary>The scene: main camera, UI root with its prefabs, the game's objects and the pet.</summary>
	public static void Build()
	{
		var mainCamera = Add<Camera>("Main Camera");
		mainCamera.gameObject.tag = "MainCamera";
		mainCamera.orthographicSize = 5f;
		mainCamera.cullingMask = ~((1 << UILayer) | (1 << ScrollLayer));
		mainCamera.transform.position = new Vector3(0, 0, -10);

		var element = ImagePrefab("element", Quad());
		element.AddComponent<UIElement>();
		var nineSlice = ImagePrefab("nine-slice", NineSliceGrid());
		nineSlice.AddComponent<UIElement>().isNineSlice = true;
		var text = Make("text", UILayer);
		text.AddComponent<TextMesh>();
		text.AddComponent<MeshRenderer>();
		text.AddComponent<UIElement>().isText = true;
		var scrollView = ImagePrefab("scroll-view", Quad());
		scrollView.AddComponent<UIElement>().isScrollView = true;
		var camera = Add<Camera>("UI Camera", UILayer);
		camera.depth = 1;
		camera.cullingMask = 1 << UILayer;
		var dimmer = ImagePrefab("dimmer", Quad());
		dimmer.AddComponent<Animation>();
		dimmer.transform.localScale = new Vector3(4, 4, 1);
		var focusDimmer = ImagePrefab("focus-dimmer", Quad());

		var ui = Add<UI>("UI", UILayer);
		ui.elementPrefab = element;
		ui.nineSlicePrefab = nineSlice;
		ui.textElementPrefab = text;
		ui.scrollViewPrefab = scrollView;
		ui.cameraPrefab = camera.gameObject;
		ui.UIDimmer = dimmer;
		ui.focusDimmer = focusDimmer;
		// The templates stay out of the scene list; each goes through Engine.Prefab and what it
		// returns is activated.
		foreach (var prefab in new[] { element, nineSlice, text, scrollView, camera.gameObject, dimmer, focusDimmer }) {
			Engine.Prefab(prefab).SetActive(true);
		}

		var game = Add<Game>("Game");
		game.sfx = game.gameObject.AddComponent<AudioSource>();
		var gameplay = Add<Gameplay>("Gameplay");
		// Named for the poses, since Screen reports the pet's sprite by name.
		gameplay.plats = new List<Sprite> { new Sprite { name = "stand" } };
		gameplay.jumpPlats = new List<Sprite> { new Sprite { name = "jump" } };
		gameplay.flatPlats = new List<Sprite> { new Sprite { name = "flop" } };
		var scene = new List<GameObject> { mainCamera.gameObject, game.gameObject, ui.gameObject, gameplay.gameObject };
		scene.Add(Add<AchievementEarner>("AchievementEarner").gameObject);
		scene.Add(Add<GameUI>("GameUI").gameObject);
		scene.Add(Add<ContinueUI>("ContinueUI").gameObject);
		scene.Add(Add<BuyNoAdsPopupUI>("BuyNoAdsPopupUI").gameObject);
		scene.Add(Add<RateUsPopupUI>("RateUsPopupUI").gameObject);
		scene.Add(Add<SuccessPopupUI>("SuccessPopupUI").gameObject);
		scene.Add(Add<WorkingPopupUI>("WorkingPopupUI").gameObject);

		ropeAnimator = Add<Animator>("Rope");
		ropeAnimator.gameObject.AddComponent<Rope>();
		ropeAnimator.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		music = Add<AudioSource>("music");
		music.gameObject.AddComponent<Music>().music = music;
		var player = Add<Player>("Pet");
		player.gameObject.AddComponent<SpriteRenderer>();
		player.gameObject.AddComponent<BoxCollider>();
		pet = player.transform;
		pet.position = new Vector3(0, -3, 0);
		ground = pet.position.y;
		var shadow = Add<Shadow>("Shadow");
		shadow.gameObject.AddComponent<SpriteRenderer>();
		shadow.body = pet;
		shadow.transform.position = new Vector3(0, -3.4f, 0);
		scoreBox = Add<ScoreBox>("ScoreBox").gameObject;
		scoreBox.AddComponent<BoxCollider>().isTrigger = true;
		scoreBox.transform.position = new Vector3(0, -1.5f, 0);
		scene.AddRange(new[] { ropeAnimator.gameObject, music.gameObject, pet.gameObject, shadow.gameObject, scoreBox });

		// Activated only once all are wired, in list order, starting with camera, Game, UI and
		// Gameplay.
		foreach (var go in scene) go.SetActive(true);
		uiRoot = ui.transform;
		uiCamera = UI.GetUICamera();
		// A second of frames lets Game's Start, which waits one frame, broadcast the sound
		// setting.
		Engine.RunSeconds(1);
	}

	/// <summary>
	/// Invariant culture, so the decimal separator is a point; other text throws a FormatException.
	/// </summary>
	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	/// <summary>Runs one typed command; false for an unknown one.</summary>
	public static bool Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		switch (words[0]) {
			case "screen": Console.Write(Screen()); return true;
			// The guards send a wrong word count, such as a bare "wait", to the usage line and
			// false.
			case "wait" when words.Length == 2: Engine.RunSeconds(Number(words[1])); return true;
			case "tap" when words.Length == 3:
				// One frame with the button down, so the press is seen on a frame of its own, then
				// one frame released.
				Engine.Press(Number(words[1]), Number(words[2]));
				Engine.Frame();
				Engine.Release();
				Engine.Frame();
				return true;
			case "rope": Rope(); return true;
		}
		Console.WriteLine("commands: screen | tap X Y | wait S | rope");
		return false;
	}

	/// <summary>The rope swings through its lowest point once: under the pet in the air, else into it.</summary>
	static void Rope()
	{
		// Acts only while the animator is in RopeSpin at a nonzero speed.
		if (ropeAnimator.state != "RopeSpin" || ropeAnimator.speed == 0) {
			Console.WriteLine("the rope is not spinning");
		} else if (pet.position.y > ground) {
			Console.WriteLine("the rope passes under the pet");
			// As if the pet's collider entered the score box's trigger.
			scoreBox.SendMessage("OnTriggerEnter", pet.GetComponent<Collider>());
		} else {
			Console.WriteLine("the rope reaches the pet");
			// As if the rope's collider entered the pet; Player flops and calls Game.EndRound only
			// if it is not jumping and a round runs unpaused.
			pet.gameObject.SendMessage("OnTriggerEnter", ropeAnimator.GetComponent<Collider>());
		}
	}

	/// <summary>Each visible element inside the screen with its text or image, centre and width in
	/// pixels (from the bottom left), then the score, the rope, the pet and the music.</summary>
	public static string Screen()
	{
		var lines = new List<string>();
		// Only enabled renderers under the UI root; the pet, rope and music appear in the status
		// line instead.
		foreach (var renderer in Engine.Live<Renderer>().Where(r => r.enabled && r.transform.root == uiRoot)) {
			Vector3 centre = uiCamera.WorldToScreenPoint(renderer.transform.position);
			// Off-screen centres are skipped; a centre exactly on the edge is kept.
			if (centre.x < 0 || centre.y < 0 || centre.x > UnityEngine.Screen.width || centre.y > UnityEngine.Screen.height) continue;
			var textMesh = renderer.GetComponent<TextMesh>();
			var mesh = renderer.GetComponent<MeshFilter>()?.sharedMesh;
			// Text: its longest line times 4.5; a mesh: its x extent, which is 1 for Quad and the
			// nine-slice grid; else 1.
			float localWidth = textMesh != null ? textMesh.Size.x : mesh != null ? mesh.vertices.Max(v => v.x) - mesh.vertices.Min(v => v.x) : 1;
			// Divides world width by units per pixel, 2 × orthographicSize / screen height: at
			// height 480 and size 5, scale 2 gives 2 / (10 / 480) = 96 pixels.
			float width = Math.Abs(renderer.transform.lossyScale.x) * localWidth / (2 * uiCamera.orthographicSize / UnityEngine.Screen.height);
			if (width < 1) continue;
			// Text is quoted with line breaks as spaces; images go by object name.
			string what = textMesh != null ? "\"" + textMesh.text.Replace("\n", " ") + "\"" : renderer.name;
			lines.Add(string.Format(CultureInfo.InvariantCulture, "  {0} at ({1:0}, {2:0}) width {3:0}", what, centre.x, centre.y, width));
		}
		var sprite = pet.GetComponent<SpriteRenderer>().sprite;
		// The rope is idle outside RopeSpin and stopped at speed zero; height is measured from
		// ground; music is off unless playing, else muted or playing.
		lines.Add(string.Format(CultureInfo.InvariantCulture, "score {0}, rope {1} at speed {2:0.00}, pet {3} at height {4:0.00}, music {5}",
			Game.GetScore(), ropeAnimator.state != "RopeSpin" ? "idle" : ropeAnimator.speed == 0 ? "stopped" : "spinning", ropeAnimator.speed,
			sprite != null ? sprite.name : "-", pet.position.y - ground, !music.isPlaying ? "off" : music.mute ? "muted" : "playing"));
		return string.Join("\n", lines) + "\n";
	}
}
