// Stand-in for the engine's player loop. Engine is the driver that a host or a test uses (not
// engine API): it runs frames, presses and releases at a pixel, and keeps the live objects.
// Written for this project; not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<KeyValuePair<float, Action>> later = new List<KeyValuePair<float, Action>>();
		static Collider pressed;

		/// <summary>Components of the objects that are active in the scene.</summary>
		public static IEnumerable<T> Live<T>() where T : class
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
		}

		/// <summary>Makes an object a template for Instantiate: it never wakes, updates or shows.</summary>
		public static GameObject Prefab(GameObject template)
		{
			foreach (var o in Tree(template)) o.isAsset = true;
			return template;
		}

		/// <summary>Runs an answer of an outside service on a later frame (the next one, or after the
		/// given seconds), never inside the call.</summary>
		public static void Later(Action answer, float seconds = 0) { later.Add(new KeyValuePair<float, Action>(Time.time + seconds, answer)); }

		public static void Press(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); Input.held = Input.down = true; }
		public static void Move(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }
		public static void Release() { Input.held = false; Input.up = true; }

		public static void RunSeconds(float seconds) { for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Frame(); }

		public static void Frame()
		{
			Time.deltaTime = 1f / 60f;
			Time.time += Time.deltaTime;
			MouseEvents();
			foreach (var b in Live<MonoBehaviour>().Where(b => !b.started && b.enabled)) {
				if (b.destroyed) continue;
				b.started = true;
				b.Call("Start");
			}
			Each("Update");
			var answers = later.Where(a => a.Key < Time.time).ToList();
			later.RemoveAll(answers.Contains);
			answers.ForEach(a => a.Value());
			foreach (var c in coroutines.ToList()) {
				if (Time.time + 1e-4f >= c.resumeAt) Step(c);
			}
			Each("LateUpdate");
			Input.down = Input.up = false;
			DestroyDoomed();
		}

		static void Each(string message)
		{
			foreach (var b in Live<MonoBehaviour>().Where(b => b.started && b.enabled && !b.destroyed)) b.Call(message);
		}

		/// <summary>OnMouseDown, OnMouseDrag and OnMouseUpAsButton on the collider under the pointer.</summary>
		static void MouseEvents()
		{
			if (Input.down) {
				pressed = ColliderAt(Input.mousePosition);
				if (pressed != null) Send(pressed.gameObject, "OnMouseDown", null);
			} else if (Input.held && pressed != null) {
				Send(pressed.gameObject, "OnMouseDrag", null);
			}
			if (Input.up && pressed != null) {
				if (ColliderAt(Input.mousePosition) == pressed) Send(pressed.gameObject, "OnMouseUpAsButton", null);
				pressed = null;
			}
		}

		static Collider ColliderAt(Vector3 point)
		{
			foreach (var camera in Live<Camera>().Where(c => c.targetTexture == null).OrderByDescending(c => c.depth)) {
				if (Physics.Raycast(camera.ScreenPointToRay(point), out RaycastHit hit, float.MaxValue, camera.cullingMask)) return hit.collider;
			}
			return null;
		}

		internal static void Send(GameObject target, string message, object value)
		{
			foreach (var b in target.components.OfType<MonoBehaviour>().ToList()) b.Call(message, value);
		}

		internal static void Step(Coroutine c)
		{
			coroutines.Remove(c);
			if (c.owner == null || !c.owner.gameObject.activeInHierarchy) return;
			if (!c.routine.MoveNext()) return;
			c.resumeAt = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : Time.time + 1e-3f;
			coroutines.Add(c);
		}

		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform) foreach (var o in Tree(child.gameObject)) yield return o;
		}

		/// <summary>Awake once, for every component of an object that has become active.</summary>
		internal static void Wake(GameObject root)
		{
			foreach (var o in Tree(root).ToList()) {
				if (!o.activeInHierarchy) continue;
				foreach (var c in o.components.ToList()) Wake(c);
			}
		}

		internal static void Wake(Component c)
		{
			if (c is MonoBehaviour b && !b.awoken && !b.destroyed) {
				b.awoken = true;
				b.Call("Awake");
			}
		}

		/// <summary>A live copy of an object, its children and its components' fields; references
		/// inside the copied tree point at the copies. Awake runs on the copy.</summary>
		internal static GameObject Copy(GameObject source, Vector3 position)
		{
			var map = new Dictionary<Object, Object>();
			var originals = Tree(source).ToList();
			foreach (var o in originals) {
				var copy = (GameObject)o.ShallowCopy();
				copy.isAsset = false;
				copy.components = new List<Component>();
				map[o] = copy;
				foreach (var c in o.components) {
					var cc = (Component)c.ShallowCopy();
					cc.gameObject = copy;
					if (cc is MonoBehaviour b) b.awoken = b.started = false;
					if (cc is MeshFilter f) f.ownMesh = null;
					if (cc is Renderer r) r.material = (Material)r.material.ShallowCopy();
					if (cc is Transform t) t.children = new List<Transform>();
					copy.components.Add(cc);
					map[c] = cc;
				}
			}
			foreach (var o in originals) {
				var copy = (GameObject)map[o];
				if (o != source) copy.transform.SetParentRaw((Transform)map[o.transform.parent]);
				else copy.transform.SetParentRaw(null);
				foreach (var c in copy.components) Remap(c, map);
				objects.Add(copy);
			}
			var result = (GameObject)map[source];
			result.transform.position = position;
			Wake(result);
			return result;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (field.GetValue(c) is Object value && !(c is Transform) && map.TryGetValue(value, out Object copy)) field.SetValue(c, copy);
				}
			}
		}

		internal static void QueueDestroy(Object obj) { if (!doomed.Contains(obj)) doomed.Add(obj); }

		static void DestroyDoomed()
		{
			var now = doomed.ToList();
			doomed.Clear();
			foreach (var obj in now) {
				if (obj.destroyed) continue;
				if (obj is GameObject go) {
					var tree = Tree(go).ToList();
					foreach (var o in tree) foreach (var b in o.components.OfType<MonoBehaviour>().Where(b => b.awoken)) b.Call("OnDestroy");
					go.transform.parent?.children.Remove(go.transform);
					foreach (var o in tree) {
						o.destroyed = true;
						o.components.ForEach(c => c.destroyed = true);
						objects.Remove(o);
					}
				} else if (obj is Component c) {
					if (c is MonoBehaviour b && b.awoken) b.Call("OnDestroy");
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
		}
	}

	public static class Input
	{
		internal static bool down, up, held;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
	}

	public static class Screen
	{
		public static int width = 320;
		public static int height = 480;
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}
}
