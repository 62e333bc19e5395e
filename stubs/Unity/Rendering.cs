// Stand-in for the Unity engine's rendering, animation and asset types (renderers, materials,
// meshes, cameras, sprites, fonts, Animator, ParticleSystem); headless: they hold state, nothing is
// drawn. Not the engine. Assets have public constructors so the host can make blank ones.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object { }
	public class AnimationClip : Object { }

	public enum FontStyle { Normal, Bold }

	public class Font : Object
	{
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
	}

	public class Material : Object
	{
		private Dictionary<string, Color> _colors = new Dictionary<string, Color>();

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			_colors = new Dictionary<string, Color>(source._colors);
			mainTextureOffset = source.mainTextureOffset;
		}

		public Vector2 mainTextureOffset { get; set; }
		public void SetColor(string name, Color value) => _colors[name] = value;
		/// <summary>White for a colour never set (the shaders' default).</summary>
		public Color GetColor(string name) => _colors.TryGetValue(name, out Color c) ? c : Color.white;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Color[] colors { get; set; } = new Color[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			colors = new Color[0];
		}

		internal Mesh Copy() => new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), triangles = (int[])triangles.Clone(), colors = (Color[])colors.Clone() };
	}

	public class MeshFilter : Component
	{
		[NonSerialized] private bool _ownMesh;
		public Mesh sharedMesh { get; set; }

		/// <summary>This filter's own mesh: a copy of the shared one (or a new one) on first use.</summary>
		public Mesh mesh
		{
			get
			{
				if (!_ownMesh) { sharedMesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh(); _ownMesh = true; }
				return sharedMesh;
			}
			set { sharedMesh = value; _ownMesh = true; }
		}
	}

	public class Renderer : Component
	{
		[NonSerialized] private bool _ownMaterial;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		/// <summary>This renderer's own material: a copy of the shared one (or a new one) on first use.</summary>
		public Material material
		{
			get
			{
				if (!_ownMaterial)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material();
					_ownMaterial = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; _ownMaterial = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public class Camera : Behaviour
	{
		private static Camera _main;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				if (_main != null && _main.isActiveAndEnabled && _main.CompareTag("MainCamera")) return _main;
				_main = null;
				foreach (GameObject go in Engine.objects)
				{
					if (go.destroyed || !go.CompareTag("MainCamera") || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return _main = c;
				}
				return null;
			}
		}
	}

	/// <summary>Keeps the parameters set on it.</summary>
	public class Animator : Behaviour
	{
		[NonSerialized] private Dictionary<string, bool> _bools = new Dictionary<string, bool>();

		public void SetTrigger(string name) => _bools[name] = true;
		public void SetBool(string name, bool value) => _bools[name] = value;
		public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;
		/// <summary>The parameters set on it so far, by name (a trigger stays true).</summary>
		public IReadOnlyDictionary<string, bool> parameters => _bools;
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
	}

	/// <summary>Starts stopped; Play and Stop act on the child systems too, as Unity's do by default.</summary>
	public class ParticleSystem : Component
	{
		[field: NonSerialized] public bool isPlaying { get; private set; }
		public bool isStopped => !isPlaying;
		public float emissionRate { get; set; } = 10;
		public void Play(bool withChildren = true) => Set(true, withChildren);
		public void Stop(bool withChildren = true) => Set(false, withChildren);

		private void Set(bool playing, bool withChildren)
		{
			if (!withChildren) { isPlaying = playing; return; }
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = playing;
		}
	}
}
