// Stand-in for the engine's meshes, renderers, colliders, physics raycast, text, animation and
// audio components. Nothing is drawn or played: the state is kept so a host can report it.
// Written for this project; not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color32[] colours = new Color32[0];
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public Color32[] colors32 { get { return (Color32[])colours.Clone(); } set { colours = (Color32[])value.Clone(); } }
		internal Mesh Copy() { var copy = (Mesh)ShallowCopy(); copy.destroyed = false; return copy; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		internal Mesh ownMesh;
		/// <summary>The object's own copy of the shared mesh, made on first use.</summary>
		public Mesh mesh
		{
			get { if (ownMesh == null && sharedMesh != null) { ownMesh = sharedMesh.Copy(); sharedMesh = ownMesh; } return ownMesh; }
			set { ownMesh = sharedMesh = value; }
		}
	}

	public class Texture : Object { public int width, height; }

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer { }

	public class Sprite : Object { }

	public class SpriteRenderer : Renderer { public Sprite sprite; }

	public class TextMesh : Component
	{
		/// <summary>Local size of one character; the text is centred on the object.</summary>
		public const float CharacterWidth = 4.5f, LineHeight = 9f;
		public string text = "";
		public TextAnchor anchor = TextAnchor.MiddleCenter;
		public Color color = Color.white;

		/// <summary>Driver, not engine API: the local size of the text.</summary>
		public Vector3 Size
		{
			get {
				string[] lines = (text ?? "").Split('\n');
				return new Vector3(lines.Max(l => l.Length) * CharacterWidth, lines.Length * LineHeight, 0);
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal virtual bool Bounds(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }

		internal bool Encloses(Vector3[] local, out Vector3 min, out Vector3 max)
		{
			min = max = Vector3.zero;
			if (local == null || local.Length == 0) return false;
			Vector3 scale = transform.lossyScale, at = transform.position;
			var world = local.Select(v => at + Vector3.Scale(scale, v)).ToList();
			min = new Vector3(world.Min(v => v.x), world.Min(v => v.y), world.Min(v => v.z));
			max = new Vector3(world.Max(v => v.x), world.Max(v => v.y), world.Max(v => v.z));
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			return Encloses(sharedMesh != null ? sharedMesh.vertices : null, out min, out max);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>Added to a text object, the box takes the size of the text.</summary>
		internal override void OnAdded()
		{
			var text = GetComponent<TextMesh>();
			if (text != null) size = text.Size;
		}

		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 half = size * 0.5f;
			return Encloses(new[] { center - half, center + half }, out min, out max);
		}
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider on a layer in the mask whose world bounds the ray meets.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (Collider c in Engine.Live<Collider>()) {
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Bounds(out Vector3 min, out Vector3 max)) continue;
				if (ray.origin.x < min.x || ray.origin.x > max.x || ray.origin.y < min.y || ray.origin.y > max.y) continue;
				float distance = (ray.origin.z >= min.z ? 0 : min.z - ray.origin.z);
				if (ray.origin.z > max.z || distance > maxDistance || distance >= hit.distance) continue;
				hit = new RaycastHit { collider = c, distance = distance };
			}
			return hit.collider != null;
		}
	}

	public class Animation : Behaviour
	{
		public string playing;
		public bool Play(string clip) { playing = clip; return true; }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public string state = "";
		public void CrossFade(string stateName, float transitionDuration) { state = stateName; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public bool mute;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; Console.WriteLine("[audio] " + name + " plays"); }
		public void PlayOneShot(AudioClip sound) { if (!mute && sound != null) Console.WriteLine("[audio] " + sound.name); }
	}
}
