// Stand-in for the Unity engine's API, written from this project's calls: renderers, materials, textures, text,
// lights, particles and animation clips. Nothing is drawn; what the scripts set is kept and read back.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7 }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public enum LightType { Spot = 0, Directional = 1, Point = 2 }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// Find never returns null here: an unknown name gets a new Shader, cached under that name.
		/// Unity returns null for a shader it can't find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; shaders[name] = s; }
			return s;
		}
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		Shader m_Shader;
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public int renderQueue = 2000;

		public Material() { m_Shader = Shader.Find("Diffuse"); colors["_Color"] = Color.white; }
		public Material(Shader shader) : this() { m_Shader = shader; }
		public Material(Material source) : this() { CopyPropertiesFromMaterial(source); name = source.name; }
		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string propertyName, Color c) { colors[propertyName] = c; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f); }
		public void SetTexture(string propertyName, Texture t) { textures[propertyName] = t; }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetFloat(string propertyName, float v) { floats[propertyName] = v; }
		public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0f; }
		public void CopyPropertiesFromMaterial(Material m)
		{
			m_Shader = m.m_Shader;
			renderQueue = m.renderQueue;
			foreach (KeyValuePair<string, Texture> kv in m.textures) textures[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, Color> kv in m.colors) colors[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, float> kv in m.floats) floats[kv.Key] = kv.Value;
		}
		internal override Object CloneAsset()
		{
			Material m = new Material(this);
			return m;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
		/// <summary>
		/// Clear leaves colors and bounds as they were. Unity's Mesh.Clear removes all vertex data,
		/// colours included.
		/// </summary>
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh
		{
			get
			{
				// Hands back sharedMesh itself and only makes one when none is set. Unity gives
				// the filter its own copy of a shared mesh on first read.
				if ((object)sharedMesh == null) sharedMesh = new Mesh();
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] m_Materials = new Material[] { new Material() };
		[NonSerialized] bool[] m_Instanced = new bool[1];
		[NonSerialized] internal bool wasVisible;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_Instanced = new bool[m_Materials.Length]; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); m_Instanced = new bool[m_Materials.Length]; }
		}
		// The first read makes this renderer's own copy of the material, as Unity does.
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0) return null;
				InstanceAt(0);
				return m_Materials[0];
			}
			set { sharedMaterial = value; if (m_Instanced.Length > 0) m_Instanced[0] = true; }
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++) InstanceAt(i);
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = (Material[])value.Clone(); m_Instanced = new bool[m_Materials.Length]; for (int i = 0; i < m_Instanced.Length; i++) m_Instanced[i] = true; }
		}
		void InstanceAt(int i)
		{
			if (m_Instanced == null || m_Instanced.Length != m_Materials.Length) m_Instanced = new bool[m_Materials.Length];
			if (m_Instanced[i] || (object)m_Materials[i] == null) return;
			Material copy = new Material(m_Materials[i]);
			copy.name = m_Materials[i].name + " (Instance)";
			m_Materials[i] = copy;
			m_Instanced[i] = true;
		}

		// World bounds: the mesh's bounds (a unit box by default) through the transform.
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Bounds local = mf != null && (object)mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				return Physics.WorldBounds(transform, local.center, local.size);
			}
		}
		public bool isVisible { get { return wasVisible; } }
	}

	public class MeshRenderer : Renderer { }

	public class Texture : Object
	{
		internal int m_Width = 4, m_Height = 4;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format = TextureFormat.ARGB32;
		public Texture2D() : this(4, 4) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = Math.Max(1, width);
			m_Height = Math.Max(1, height);
			this.format = format;
			pixels = new Color[m_Width * m_Height];
		}
		public Color GetPixel(int x, int y)
		{
			// Out-of-range coordinates are always clamped here, whatever wrapMode says. Unity
			// clamps or repeats them by wrap mode. Example: GetPixel(5, -1) on a 4x4 texture reads
			// (3, 0).
			x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
			return pixels[y * m_Width + x];
		}
		public void SetPixel(int x, int y, Color c)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			pixels[y * m_Width + x] = c;
		}
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}
		public Color32[] GetPixels32()
		{
			Color32[] r = new Color32[pixels.Length];
			for (int i = 0; i < r.Length; i++) r[i] = pixels[i];
			return r;
		}
		/// <summary>
		/// The Apply overloads do nothing here. Unity uploads the changed pixels to the graphics
		/// card.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height)
		{
			m_Width = Math.Max(1, width); m_Height = Math.Max(1, height);
			pixels = new Color[m_Width * m_Height];
			return true;
		}
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
		// Reads the active render texture's pixels into this texture at (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture rt = RenderTexture.active;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
				{
					// With no active render texture every pixel read here is black. Unity reads
					// from the screen then.
					Color c = (object)rt != null ? rt.GetPixel((int)source.x + i, (int)source.y + j) : Color.black;
					SetPixel(destX + i, destY + j, c);
				}
		}
		public byte[] EncodeToPNG() { return ImageCodec.EncodePng(this); }
		public bool LoadImage(byte[] data) { return ImageCodec.Load(this, data); }
		internal void SetSize(int width, int height, Color[] colors)
		{
			m_Width = width; m_Height = height; pixels = colors;
		}
		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t.pixels = (Color[])pixels.Clone();
			return t;
		}
	}

	public class RenderTexture : Texture
	{
		static RenderTexture s_Active;
		Color[] pixels;
		public int depth;
		public RenderTextureFormat format;
		public bool isCubemap;
		public bool isPowerOfTwo;
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = Math.Max(1, width); m_Height = Math.Max(1, height); this.depth = depth; this.format = format;
		}
		public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }
		public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }
		/// <summary>
		/// Always a new texture. Unity hands back pooled ones.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
		public static void ReleaseTemporary(RenderTexture temp) { if ((object)temp != null) temp.Release(); }
		public bool Create() { Pixels(); return true; }
		public void Release() { pixels = null; }
		Color[] Pixels()
		{
			if (pixels == null) pixels = new Color[m_Width * m_Height];
			return pixels;
		}
		internal Color GetPixel(int x, int y)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return Color.black;
			return Pixels()[y * m_Width + x];
		}
		// What a camera's render leaves: the camera's background where it clears to a colour.
		internal void Fill(Color c)
		{
			Color[] p = Pixels();
			for (int i = 0; i < p.Length; i++) p[i] = c;
		}
	}


	public class Font : Object
	{
		Material m_Material;
		public Material material
		{
			get { if ((object)m_Material == null) { m_Material = new Material(); m_Material.name = name; } return m_Material; }
			set { m_Material = value; }
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public float characterSize = 1f;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Color color = Color.white;
	}

	public class GUIElement : Behaviour
	{
		public bool HitTest(Vector3 screenPosition) { return HitTest(screenPosition, null); }
		public bool HitTest(Vector3 screenPosition, Camera camera) { return GetScreenRect(camera).Contains(screenPosition); }
		public virtual Rect GetScreenRect() { return GetScreenRect(null); }
		public virtual Rect GetScreenRect(Camera camera)
		{
			Vector3 p = transform.position;
			// A zero-size rect at the viewport position scaled to the screen. Unity's GUIText
			// gives the rect its text covers.
			return new Rect(p.x * Screen.width, p.y * Screen.height, 0f, 0f);
		}
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public Material material = new Material();
		public Font font;
		public int fontSize;
		public Color color = Color.white;
		public TextAnchor anchor;
		public TextAlignment alignment;
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		// The pixel inset placed at the object's position in viewport space, scaled by its x and y scale.
		public override Rect GetScreenRect(Camera camera)
		{
			Vector3 p = transform.position;
			Vector3 s = transform.localScale;
			float w = Screen.width * s.x + pixelInset.width, h = Screen.height * s.y + pixelInset.height;
			float x = p.x * Screen.width - Screen.width * s.x * 0.5f + pixelInset.x;
			float y = p.y * Screen.height - Screen.height * s.y * 0.5f + pixelInset.y;
			return new Rect(x, y, w, h);
		}
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public float maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		[NonSerialized] int emitted;
		public int particleCount
		{
			get
			{
				// Not a count of live particles as in Unity: while emit is on, the count rises to
				// at least maxEmission, and it never falls.
				if (emit) emitted = Math.Max(emitted, (int)maxEmission);
				return emitted;
			}
		}
		public void Emit() { emitted += (int)Mathf.Max(1f, minEmission); }
		public void Emit(int count) { emitted += count; }
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct;
		[NonSerialized] float spentAt = -1f;
		static readonly List<ParticleAnimator> live = new List<ParticleAnimator>();

		internal override void OnEngineEnable() { live.Add(this); }
		internal override void OnEngineDisable() { live.Remove(this); }
		internal override void EngineRemoved() { live.Remove(this); }

		// autodestruct: the object goes once its emitter has stopped emitting and the last particles have lived out
		// their energy.
		internal static void DestroySpent()
		{
			foreach (ParticleAnimator a in live.ToArray())
			{
				ParticleEmitter e = a.particleEmitter;
				if (!a.autodestruct || (object)e == null || e.emit) a.spentAt = -1f;
				else if (a.spentAt < 0f) a.spentAt = Time.time;
				else if (Time.time - a.spentAt >= e.maxEnergy) Destroy(a.gameObject);
			}
		}
	}

	public class ParticleRenderer : Renderer { }

	public sealed class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	// One clip's state on an Animation: it plays for its length in scaled time.
	public sealed class AnimationState
	{
		internal Animation owner;
		public string name;
		public float length = 1f;
		public float speed = 1f;
		public WrapMode wrapMode = WrapMode.Default;
		public bool enabled;
		public float weight;
		public int layer;
		public AnimationClip clip;
		internal float startTime;
		internal float timeAtStart;
		public float time
		{
			get { return enabled ? timeAtStart + (Time.time - startTime) * speed : timeAtStart; }
			set { timeAtStart = value; startTime = Time.time; }
		}
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
		internal bool Finished
		{
			get
			{
				WrapMode w = wrapMode == WrapMode.Default ? owner.wrapMode : wrapMode;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return false;
				return speed >= 0f ? time >= length : time <= 0f;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable<AnimationState>
	{
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;
		public AnimationClip clip;
		// The clips and their lengths; the host gives them.
		public List<AnimationClip> clips = new List<AnimationClip>();
		[NonSerialized] Dictionary<string, AnimationState> states;
		[NonSerialized] readonly List<string> queue = new List<string>();

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new Dictionary<string, AnimationState>();
					foreach (AnimationClip c in clips) AddState(c);
					if ((object)clip != null && !states.ContainsKey(clip.name)) AddState(clip);
				}
				return states;
			}
		}
		AnimationState AddState(AnimationClip c)
		{
			AnimationState s = new AnimationState();
			s.owner = this; s.name = c.name; s.length = c.length; s.clip = c; s.wrapMode = c.wrapMode;
			States[c.name] = s;
			return s;
		}
		public AnimationState this[string name]
		{
			get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; }
		}
		public IEnumerator<AnimationState> GetEnumerator() { return States.Values.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public bool isPlaying
		{
			get
			{
				// Finished states are switched off, and the next queued name played, only when
				// isPlaying is read, not each frame as in Unity.
				Advance();
				foreach (AnimationState s in States.Values) if (s.enabled) return true;
				return false;
			}
		}
		public bool Play() { return (object)clip != null && Play(clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			// Every other state is turned off whatever the mode and layer. Unity's StopSameLayer
			// stops only states on the clip's layer.
			foreach (AnimationState o in States.Values) if (o != s) o.enabled = false;
			queue.Clear();
			s.enabled = true;
			s.weight = 1f;
			s.timeAtStart = s.speed >= 0f ? 0f : s.length;
			s.startTime = Time.time;
			return true;
		}
		public AnimationState PlayQueued(string name) { return PlayQueued(name, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string name, QueueMode mode)
		{
			if (mode == QueueMode.PlayNow || !isPlaying) { Play(name); return this[name]; }
			queue.Add(name);
			return this[name];
		}
		/// <summary>
		/// Both CrossFade overloads switch at once and ignore fadeLength. Unity blends over
		/// fadeLength seconds.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Stop() { foreach (AnimationState s in States.Values) s.enabled = false; queue.Clear(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.enabled = false; }
		void Advance()
		{
			foreach (AnimationState s in States.Values)
				if (s.enabled && s.Finished)
				{
					s.enabled = false;
					if (queue.Count > 0) { string next = queue[0]; queue.RemoveAt(0); Play(next); return; }
				}
		}
		internal override void OnEngineEnable()
		{
			if (playAutomatically && (object)clip != null && m_Enabled) Play(clip.name);
		}
	}

	public enum QualityLevel { Fastest = 0, Fast = 1, Simple = 2, Good = 3, Beautiful = 4, Fantastic = 5 }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel = QualityLevel.Good;
		public static int masterTextureLimit;
	}

}
