// Stand-in of the Unity engine's rendering, animation and audio components (cameras, lights, renderers, materials, animation, audio, particles): members only, state kept so it can be read back; nothing is drawn, played or animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	// ---------------------------------------------------------------- assets

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }

		public Texture()
		{
		}
	}

	public class Texture2D : Texture
	{
		// A blank placeholder (missing art) is a small 4x4 texture.
		public Texture2D() : this(4, 4)
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;

		public RenderTexture() : this(256, 256, 0)
		{
		}

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	public class Shader : Object
	{
		static Dictionary<string, int> propertyIds = new Dictionary<string, int>();

		public Shader()
		{
		}

		// A stable id per property name.
		public static int PropertyToID(string name)
		{
			int id;
			if (!propertyIds.TryGetValue(name, out id)) {
				id = propertyIds.Count + 1;
				propertyIds[name] = id;
			}
			return id;
		}

		// Shader globals serve drawing, and nothing draws here.
		public static void SetGlobalColor(int nameID, Color color) {}
	}

	public class Material : Object
	{
		// Property values by kind and name, e.g. "color _Color" or "offset _MainTex".
		Dictionary<string, object> values = new Dictionary<string, object>();

		// The renderer this material is the instance of (see Renderer.material).
		internal Renderer instanceOwner;

		public Material()
		{
		}

		public Material(Material source)
		{
			if (source == null)
				return;
			name = source.name;
			values = new Dictionary<string, object>(source.values);
		}

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Vector2 mainTextureOffset {
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale {
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		T Get<T>(string key, T unset)
		{
			object v;
			if (values.TryGetValue(key, out v))
				return (T)v;
			return unset;
		}

		// An unset color reads white (the usual shader default).
		public Color GetColor(string propertyName) { return Get("color " + propertyName, new Color(1f, 1f, 1f, 1f)); }
		public void SetColor(string propertyName, Color color) { values["color " + propertyName] = color; }

		public float GetFloat(string propertyName) { return Get("float " + propertyName, 0f); }
		public void SetFloat(string propertyName, float value) { values["float " + propertyName] = value; }

		public Texture GetTexture(string propertyName) { return Get<Texture>("texture " + propertyName, null); }
		public void SetTexture(string propertyName, Texture texture) { values["texture " + propertyName] = texture; }

		public Vector2 GetTextureOffset(string propertyName) { return Get("offset " + propertyName, new Vector2(0f, 0f)); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { values["offset " + propertyName] = offset; }

		internal Vector2 GetTextureScale(string propertyName) { return Get("scale " + propertyName, new Vector2(1f, 1f)); }
		internal void SetTextureScale(string propertyName, Vector2 scale) { values["scale " + propertyName] = scale; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];

		public Mesh()
		{
		}
	}

	public class AnimationClip : Object
	{
		public AnimationClip()
		{
		}
	}

	public class AudioClip : Object
	{
		// Seconds the clip lasts; the art is not in the project, so no clip is ever loaded.
		public float length { get; internal set; }

		public AudioClip()
		{
		}
	}

	// ---------------------------------------------------------------- camera and lights

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic = false;
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public int cullingMask = -1;
		public bool useOcclusionCulling = true;

		bool aspectSet;
		float aspectValue;

		// What the camera was asked to render with (nothing is rendered).
		internal Shader replacementShader;
		internal string replacementTag;
		internal Shader renderedWithShader;
		internal string renderedWithTag;
		internal int renderCount;

		// The first live, enabled camera on an active object tagged "MainCamera".
		public static Camera main {
			get {
				foreach (GameObject go in GameObject.Live) {
					if (go == null || !go.activeInHierarchy || go.tag != "MainCamera")
						continue;
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled)
						return cam;
				}
				return null;
			}
		}

		public bool isOrthoGraphic {
			get { return orthographic; }
			set { orthographic = value; }
		}

		// Width over height of the target (texture or screen) until it is set.
		public float aspect {
			get {
				if (aspectSet)
					return aspectValue;
				int h = pixelHeight;
				return h != 0 ? (float)pixelWidth / h : 1f;
			}
			set {
				aspectValue = value;
				aspectSet = true;
			}
		}

		public int pixelWidth {
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		public int pixelHeight {
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		public void SetReplacementShader(Shader shader, string replacementTag)
		{
			replacementShader = shader;
			this.replacementTag = replacementTag;
		}

		public void RenderWithShader(Shader shader, string replacementTag)
		{
			renderedWithShader = shader;
			renderedWithTag = replacementTag;
			renderCount++;
		}

		// Pixels from the bottom-left of the target; z is the depth along the camera's forward.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 d = position - t.position;
			Vector3 r = t.right, u = t.up, f = t.forward;
			float x = d.x * r.x + d.y * r.y + d.z * r.z;
			float y = d.x * u.x + d.y * u.y + d.z * u.z;
			float z = d.x * f.x + d.y * f.y + d.z * f.z;
			float halfHeight, halfWidth;
			if (orthographic) {
				halfHeight = orthographicSize;
			} else {
				halfHeight = z * HalfFovTan();
			}
			halfWidth = halfHeight * aspect;
			float nx = x / halfWidth;
			float ny = y / halfHeight;
			return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, z);
		}

		// The ray from the near clip plane through a screen point (pixels from the bottom-left).
		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Vector3 r = t.right, u = t.up, f = t.forward;
			float nx = 2f * position.x / pixelWidth - 1f;
			float ny = 2f * position.y / pixelHeight - 1f;
			if (orthographic) {
				Vector3 origin = t.position + r * (nx * orthographicSize * aspect) + u * (ny * orthographicSize) + f * nearClipPlane;
				return new Ray(origin, f);
			}
			float tan = HalfFovTan();
			Vector3 dir = f + r * (nx * tan * aspect) + u * (ny * tan);
			return new Ray(t.position + dir * nearClipPlane, dir.normalized);
		}

		float HalfFovTan()
		{
			return (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0);
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public sealed class RenderSettings
	{
		public static Color ambientLight;
		public static Material skybox;

		static RenderSettings()
		{
			ResetState();
		}

		// Also resets the gizmo color (static render state owned by this file).
		internal static void ResetState()
		{
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			skybox = null;
			Gizmos.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	public class Halo : Behaviour
	{
	}

	public sealed class Gizmos
	{
		public static Color color = new Color(1f, 1f, 1f, 1f);

		// There is no editor view: gizmos draw nothing.
		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}

	// ---------------------------------------------------------------- animation

	// A parameter store: nothing is driven (curves such as AttackEnd are set by whoever plays the animation).
	public class Animator : Behaviour
	{
		// Runtime state lives in a holder tied to this component, so a cloned Animator starts fresh.
		sealed class Store
		{
			public Animator owner;
			public Dictionary<string, bool> bools = new Dictionary<string, bool>();
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		}

		Store store;

		Store S {
			get {
				if (store == null || !ReferenceEquals(store.owner, this)) {
					store = new Store();
					store.owner = this;
				}
				return store;
			}
		}

		public void SetBool(string name, bool value) { S.bools[name] = value; }

		public bool GetBool(string name)
		{
			bool b;
			return S.bools.TryGetValue(name, out b) && b;
		}

		public void SetInteger(string name, int value) { S.ints[name] = value; }

		public int GetInteger(string name)
		{
			int i;
			return S.ints.TryGetValue(name, out i) ? i : 0;
		}

		public void SetFloat(string name, float value) { S.floats[name] = value; }

		public float GetFloat(string name)
		{
			float f;
			return S.floats.TryGetValue(name, out f) ? f : 0f;
		}

		public void SetLayerWeight(int layerIndex, float weight) { S.layerWeights[layerIndex] = weight; }

	}

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		internal AnimationClip clip;
	}

	// Play records the clip (no time passes in a clip: once played it plays until another is played).
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		AnimationClip[] animations = null;

		sealed class Store
		{
			public Animation owner;
			public Dictionary<string, AnimationClip> added = new Dictionary<string, AnimationClip>();
			public Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
			public string played;
			public bool playing;
			public int playCount;
		}

		Store store;

		// Clips added at run time are kept by a clone; states and what was played are not.
		Store S {
			get {
				if (store == null || !ReferenceEquals(store.owner, this)) {
					Store s = new Store();
					s.owner = this;
					if (store != null)
						s.added = new Dictionary<string, AnimationClip>(store.added);
					store = s;
				}
				return store;
			}
		}

		// How many times Play succeeded.
		internal int playCount { get { return S.playCount; } }

		public void AddClip(AnimationClip clip, string newName)
		{
			S.added[newName] = clip;
			S.states.Remove(newName);
		}

		public AnimationState this[string name] {
			get {
				AnimationClip c = FindClip(name);
				if (c == null)
					return null;
				AnimationState state;
				if (!S.states.TryGetValue(name, out state)) {
					state = new AnimationState();
					state.name = name;
					state.clip = c;
					S.states[name] = state;
				}
				return state;
			}
		}

		public bool IsPlaying(string name)
		{
			return S.playing && S.played == name;
		}

		// Plays the default clip; false when there is none.
		public bool Play()
		{
			if (clip == null)
				return false;
			return Play(clip.name);
		}

		// False (nothing played) when no clip has that name.
		public bool Play(string animation)
		{
			if (animation == null || FindClip(animation) == null)
				return false;
			Store s = S;
			s.played = animation;
			s.playing = true;
			s.playCount++;
			return true;
		}

		AnimationClip FindClip(string name)
		{
			AnimationClip c;
			if (S.added.TryGetValue(name, out c) && c != null)
				return c;
			if (animations != null) {
				foreach (AnimationClip a in animations) {
					if (a != null && a.name == name)
						return a;
				}
			}
			if (clip != null && clip.name == name)
				return clip;
			return null;
		}
	}

	// ---------------------------------------------------------------- audio and particles

	// Play sets isPlaying until Stop (no sound, and no clip ever ends).
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float pan = 0f;
		public float minDistance = 1f;

		bool playing;
		float started;
		internal int playCount;

		// True while the clip plays, in real time; a source with no clip is over at once.
		public bool isPlaying {
			get { return playing && clip != null && Time.realtimeSinceStartup - started < clip.length; }
		}

		public void Play()
		{
			playing = true;
			started = Time.realtimeSinceStartup;
			playCount++;
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public int maxParticles = 1000;
	}

	// ---------------------------------------------------------------- renderers and meshes

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material sharedMaterial;

		// This renderer's own material: the first read copies sharedMaterial (or makes a new one) and keeps it.
		// A cloned renderer makes its own copy in turn; a material set here is kept as it is.
		public Material material {
			get {
				if (sharedMaterial == null || !ReferenceEquals(sharedMaterial.instanceOwner, this)) {
					Material m;
					if (sharedMaterial != null) {
						m = new Material(sharedMaterial);
						m.name = sharedMaterial.name + " (Instance)";
					} else {
						m = new Material();
					}
					m.instanceOwner = this;
					sharedMaterial = m;
				}
				return sharedMaterial;
			}
			set {
				sharedMaterial = value;
				if (value != null)
					value.instanceOwner = this;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		// Only the start width is kept, for the tests to read; points and colours serve drawing,
		// and nothing draws here.
		internal float startWidth = 1f;

		public void SetVertexCount(int count) {}

		public void SetPosition(int index, Vector3 position) {}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
		}

		public void SetColors(Color start, Color end) {}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}
}
