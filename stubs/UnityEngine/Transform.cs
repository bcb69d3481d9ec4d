// Stand-in for the engine's Transform (position and scale, no rotation) and Camera (orthographic).
// Written for this project; not the engine's code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 local, scale = Vector3.one;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return local; } set { local = value; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }
		public Vector3 lossyScale { get { return parent == null ? scale : Vector3.Scale(parent.lossyScale, scale); } }
		public Vector3 position
		{
			get { return parent == null ? local : parent.position + Vector3.Scale(parent.lossyScale, local); }
			set { local = parent == null ? value : Divide(value - parent.position, parent.lossyScale); }
		}
		public Transform root { get { return parent == null ? this : parent.root; } }

		/// <summary>Setting the parent keeps the world position and scale.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set {
				Vector3 world = position, worldScale = lossyScale;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
				scale = value == null ? worldScale : Divide(worldScale, value.lossyScale);
			}
		}

		internal void SetParentRaw(Transform value) { parentTransform = value; if (value != null) value.children.Add(this); }

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get { return Engine.Live<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		float UnitsPerPixel { get { return 2 * orthographicSize / pixelHeight; } }

		/// <summary>Screen origin at the bottom left; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 eye = transform.position;
			return new Vector3((world.x - eye.x) / UnitsPerPixel + pixelWidth * 0.5f, (world.y - eye.y) / UnitsPerPixel + pixelHeight * 0.5f, world.z - eye.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			Vector3 eye = transform.position;
			return new Vector3(eye.x + (screen.x - pixelWidth * 0.5f) * UnitsPerPixel, eye.y + (screen.y - pixelHeight * 0.5f) * UnitsPerPixel, eye.z + screen.z);
		}

		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
			return new Ray(origin, Vector3.forward);
		}
	}
}
