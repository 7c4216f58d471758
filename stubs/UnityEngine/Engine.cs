// Stand-in for the Unity engine's runtime, written from this project's calls: the object registry, the messages,
// coroutines, invokes, deferred destroys, Instantiate, the frame loop and scene loading. The host program drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// settings the host sets before the first frame
		public static string DataFolder = "playerdata";
		public static int ScreenWidth = 1024, ScreenHeight = 768;
		public static SystemLanguage Language = SystemLanguage.English;
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly List<string> SceneOrder = new List<string>();
		public static readonly Dictionary<string, string> SceneBundles = new Dictionary<string, string>();
		public static readonly Dictionary<string, Func<Object>> Assets = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
		public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public static readonly Dictionary<string, int> Layers = new Dictionary<string, int>();
		public static readonly Dictionary<string, string> DeviceSettings = new Dictionary<string, string>();
		public static TextWriter Output = Console.Out;
		public static event Action<string> Logged;
		public static bool QuitRequested;
		/// <summary>
		/// Each frame moves game time on by exactly this step, however much real time passes,
		/// unlike Unity, where the frame time follows the real frame rate.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		internal static int buildingAsset;
		static int deferAwake;
		static readonly List<GameObject> deferred = new List<GameObject>();
		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, bool>> levelQueue = new List<KeyValuePair<string, bool>>();
		static readonly Dictionary<string, Object> assetCache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<WWW> pendingRequests = new List<WWW>();
		internal static string loadedLevelName = "";
		internal static int loadedLevel = -1;
		internal static bool inFixedStep;
		internal static bool moviePending;
		static readonly object logLock = new object();

		class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }

		// ---------- log ----------
		public static void Log(string line)
		{
			lock (logLock)
			{
				Output.WriteLine(line);
				Output.Flush();
			}
			Action<string> h = Logged;
			if (h != null) h(line);
		}
		internal static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string trace = e.StackTrace ?? "";
			string[] lines = trace.Split('\n');
			string where = "";
			for (int i = 0; i < lines.Length && i < 4; i++) where += "\n   " + lines[i].Trim();
			Log("[exception] " + e.GetType().Name + ": " + e.Message + where);
		}

		// ---------- registry ----------
		internal static void RegisterGameObject(GameObject go)
		{
			if (go.isAsset) return;
			sceneObjects.Add(go);
			if (deferAwake > 0) deferred.Add(go);
		}
		public static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in sceneObjects.ToArray()) if (!go.destroyed) yield return go;
		}
		public static List<GameObject> RootObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in sceneObjects) if (!go.destroyed && (object)go.transform.parentTransform == null) roots.Add(go);
			return roots;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			return null;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null) return null;
			foreach (object attr in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent rc = (RequireComponent)attr;
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
			}
			Component c = CreateComponent(type);
			go.AttachComponent(c);
			RegisterComponent(c);
			Reconcile(go, false);
			return c;
		}
		static Component CreateComponent(Type type)
		{
			return (Component)Activator.CreateInstance(type, true);
		}
		static void RegisterComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !c.gameObject.isAsset) behaviours.Add(mb);
		}

		// ---------- activation, Awake, OnEnable, OnDisable ----------
		internal static void Reconcile(GameObject go) { Reconcile(go, true); }
		static void Reconcile(GameObject go, bool recursive)
		{
			if (deferAwake > 0 || go.isAsset || go.destroyed) return;
			ReconcileOne(go);
			if (!recursive) return;
			foreach (Transform child in go.transform.children.ToArray()) Reconcile(child.gameObject, true);
		}
		static void ReconcileOne(GameObject go)
		{
			if (go.destroyed) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null)
				{
					bool on = active && (!(c is Behaviour) || ((Behaviour)c).m_Enabled);
					if (on != c.engineActive)
					{
						c.engineActive = on;
						if (on) c.OnEngineEnable(); else c.OnEngineDisable();
					}
					continue;
				}
				if (active && !mb.awoken)
				{
					mb.awoken = true;
					CallMessage(mb, "Awake");
					if (mb.destroyed) continue;
					if (!mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
				}
				bool should = active && mb.m_Enabled && mb.awoken && !mb.destroyed && go.activeInHierarchy;
				if (should && !mb.enabledActive)
				{
					mb.enabledActive = true;
					CallMessage(mb, "OnEnable");
				}
				else if (!should && mb.enabledActive)
				{
					mb.enabledActive = false;
					CallMessage(mb, "OnDisable");
				}
				if (!go.activeInHierarchy) StopCoroutines(mb, null);
			}
		}
		static void BeginDefer() { deferAwake++; }
		static void EndDefer()
		{
			if (--deferAwake > 0) return;
			GameObject[] list = deferred.ToArray();
			deferred.Clear();
			foreach (GameObject go in list) Reconcile(go, false);
		}

		// ---------- messages ----------
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + "|" + name + "|" + argCount;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					if (argCount >= 0 && m.GetParameters().Length != argCount) continue;
					found = m;
					break;
				}
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}
		internal static object CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return null;
			return Invoke(mb, m, null);
		}
		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(m.IsStatic ? null : target, args);
				if (r is IEnumerator && target is MonoBehaviour && (m.Name == "Start" || m.Name == "OnLevelWasLoaded"))
					StartCoroutine((MonoBehaviour)target, (IEnumerator)r, m.Name);
				return r;
			}
			catch (Exception e)
			{
				LogException(e);
				return null;
			}
		}
		// Sends a message to every script on the object; true when one of them has the method.
		internal static bool SendMessageTo(GameObject go, string name, object value, bool hasValue)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				MethodInfo one = FindMethod(mb.GetType(), name, 1);
				MethodInfo none = FindMethod(mb.GetType(), name, 0);
				if (hasValue && one != null)
				{
					Type pt = one.GetParameters()[0].ParameterType;
					if (value != null && !pt.IsInstanceOfType(value))
					{
						Debug.LogError("SendMessage " + name + ": " + value.GetType().Name + " does not match the parameter type " + pt.Name);
						received = true;
						continue;
					}
					Invoke(mb, one, new object[] { value });
					received = true;
				}
				else if (none != null)
				{
					Invoke(mb, none, null);
					received = true;
				}
				else if (one != null)
				{
					Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": calling function " + name + " with no parameters but the function requires 1.");
					received = true;
				}
			}
			return received;
		}
		static void Broadcast(string name, object[] args)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || !mb.awoken || !mb.gameObject.activeInHierarchy) continue;
				MethodInfo m = FindMethod(mb.GetType(), name, args == null ? 0 : args.Length);
				if (m != null) Invoke(mb, m, args);
			}
		}
		public static void SendApplicationPause(bool paused) { Broadcast("OnApplicationPause", new object[] { paused }); }
		internal static void SendApplicationQuit() { Broadcast("OnApplicationQuit", null); }

		// ---------- coroutines ----------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			co.methodName = name;
			coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static IEnumerator InvokeForEnumerator(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = value != null ? FindMethod(mb.GetType(), name, 1) : null;
			if (m == null) m = FindMethod(mb.GetType(), name, 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			try
			{
				return m.Invoke(mb, args) as IEnumerator;
			}
			catch (Exception e)
			{
				LogException(e);
				return null;
			}
		}
		static void Advance(Coroutine co)
		{
			if (co.done) return;
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e);
				more = false;
			}
			if (!more || co.done)
			{
				Finish(co);
				return;
			}
			object y = co.routine.Current;
			co.wait = y;
			co.readyFrame = Time.frameCount + 1;
			if (y is WaitForSeconds) co.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is IEnumerator)
			{
				Coroutine child = StartCoroutine(co.owner, (IEnumerator)y, null);
				co.wait = child;
				y = child;
			}
			if (y is Coroutine)
			{
				Coroutine c = (Coroutine)y;
				if (!c.done) c.waiters.Add(co);
			}
		}
		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
			foreach (Coroutine w in co.waiters.ToArray())
				if (!w.done && w.wait == co && Alive(w)) Advance(w);
			co.waiters.Clear();
		}
		static bool Alive(Coroutine co) { return !co.owner.destroyed && co.owner.gameObject.activeInHierarchy; }
		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (Time.frameCount < co.readyFrame) return false;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= co.waitUntil;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}
		static void RunCoroutines(Type waitKind)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!Alive(co)) { co.done = true; coroutines.Remove(co); continue; }
				bool ready = waitKind == null ? Ready(co) : waitKind.IsInstanceOfType(co.wait);
				if (ready) Advance(co);
			}
		}
		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if ((object)co.owner == (object)owner && (name == null || co.methodName == name)) { co.done = true; coroutines.Remove(co); }
		}
		internal static void StopCoroutine(MonoBehaviour owner, object routine)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if ((object)co.owner == (object)owner && (co == routine || co.routine == routine)) { co.done = true; coroutines.Remove(co); }
		}

		// ---------- invokes ----------
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner; e.method = method; e.time = Time.time + time; e.repeat = repeat;
			invokes.Add(e);
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(e => (object)e.owner == (object)owner && (method == null || e.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in invokes) if ((object)e.owner == (object)owner && e.method == method) return true;
			return false;
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.owner.destroyed) { invokes.Remove(e); continue; }
				if (Time.time < e.time) continue;
				if (e.repeat > 0f) e.time += e.repeat; else invokes.Remove(e);
				if (e.owner.gameObject.activeInHierarchy) CallMessage(e.owner, e.method);
			}
		}

		// ---------- destroy ----------
		internal static void QueueDestroy(Object obj, float t)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> kv in destroyQueue.ToArray())
			{
				if (kv.Value > Time.time) continue;
				destroyQueue.Remove(kv);
				if (!kv.Key.destroyed) DestroyNow(kv.Key);
			}
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> all = new List<GameObject>();
				CollectTree(go, all);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.enabledActive) { mb.enabledActive = false; CallMessage(mb, "OnDisable"); }
					}
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && !mb.destroyed) CallMessage(mb, "OnDestroy");
					}
				if ((object)go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components.ToArray()) RemoveComponent(c);
					g.destroyed = true;
					sceneObjects.Remove(g);
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					if (mb.enabledActive) { mb.enabledActive = false; CallMessage(mb, "OnDisable"); }
					if (mb.awoken) CallMessage(mb, "OnDestroy");
				}
				RemoveComponent(comp);
				comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}
		static void RemoveComponent(Component c)
		{
			c.destroyed = true;
			c.EngineRemoved();
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours.Remove(mb);
			startQueue.Remove(mb);
			StopCoroutines(mb, null);
			CancelInvoke(mb, null);
		}
		static void CollectTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.children) CollectTree(t.gameObject, list);
		}

		// ---------- Instantiate ----------
		internal static Object Instantiate(Object original, object[] pose)
		{
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if ((object)srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if ((object)srcGo == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			BeginDefer();
			GameObject root;
			try
			{
				root = CopyTree(srcGo, null, map, pairs);
				foreach (KeyValuePair<Component, Component> p in pairs) p.Value.CopyFrom(p.Key, map);
				root.name = srcGo.name + "(Clone)";
				if (pose != null)
				{
					root.transform.position = (Vector3)pose[0];
					root.transform.rotation = (Quaternion)pose[1];
				}
				else if ((object)srcGo.transform.parentTransform != null && !srcGo.isAsset)
				{
					root.transform.position = srcGo.transform.position;
					root.transform.rotation = srcGo.transform.rotation;
				}
			}
			finally
			{
				EndDefer();
			}
			return map[original];
		}
		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.layerIndex = src.layerIndex;
			go.tagName = src.tagName;
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyPose(src.transform);
			if ((object)parent != null)
			{
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = CreateComponent(c.GetType());
				go.AttachComponent(copy);
				RegisterComponent(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, go.transform, map, pairs);
			return go;
		}
		internal static void CopyFields(object src, object dst, Type type, Type stopAt, bool allFields, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != stopAt && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!allFields && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, allFields));
				}
			}
		}
		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, bool allFields)
		{
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, allFields), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in list) copy.Add(CopyValue(e, map, allFields));
				return copy;
			}
			if (!allFields && IsSerializable(t))
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(v, copy, t, null, false, map);
				return copy;
			}
			return v;
		}

		// ---------- finding ----------
		internal static GameObject FindGameObject(string path)
		{
			bool anchored = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			string last = parts[parts.Length - 1];
			foreach (GameObject go in sceneObjects)
			{
				if (go.destroyed || go.name != last || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.parentTransform;
					if ((object)t == null || t.gameObject.name != parts[i]) { match = false; break; }
				}
				if (match && anchored && (object)t.parentTransform != null) match = false;
				if (match) return go;
			}
			return null;
		}
		internal static List<Object> FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in sceneObjects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { list.Add(go); continue; }
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			}
			return list;
		}

		// ---------- assets ----------
		// Resources.Load: the host's assets by path, then the text files under Resources/ beside the program.
		internal static Object LoadAsset(string path, Type type)
		{
			Object asset;
			if (!assetCache.TryGetValue(path, out asset) || asset.destroyed)
			{
				asset = null;
				Func<Object> builder;
				if (Assets.TryGetValue(path, out builder))
				{
					buildingAsset++;
					try { asset = builder(); }
					finally { buildingAsset--; }
				}
				else
				{
					// Loose files on disk are read here and turned into TextAssets, which Unity's
					// Resources.Load never does, since it loads only assets packed into the build;
					// only these four text extensions are tried, in this order, and the first one
					// that exists wins.
					string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
					foreach (string ext in new string[] { ".txt", ".xml", ".bytes", ".json" })
					{
						string file = Path.Combine(dir, path + ext);
						if (File.Exists(file))
						{
							TextAsset ta = new TextAsset();
							ta.bytes = File.ReadAllBytes(file);
							ta.name = Path.GetFileName(path);
							asset = ta;
							break;
						}
					}
				}
				if ((object)asset == null) return null;
				assetCache[path] = asset;
			}
			// The cache keeps one asset per path, whatever type was asked for, so asking again for
			// the same path with another type gives null here, where Unity would look under that
			// path for an asset of the asked type.
			if (type != null && !type.IsInstanceOfType(asset)) return null;
			return asset;
		}
		// A blank asset of a type, named after the last part of its path.
		public static Object Placeholder(Type type, string path)
		{
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = path.Substring(path.LastIndexOf('/') + 1);
			return o;
		}
		public static void RegisterPlaceholder(string path, Type type)
		{
			Assets[path] = delegate { return Placeholder(type, path); };
		}
		internal static void UnloadUnusedAssets()
		{
			List<string> gone = new List<string>();
			foreach (KeyValuePair<string, Object> kv in assetCache) if (kv.Value.destroyed) gone.Add(kv.Key);
			// Only cache entries whose asset has already been destroyed are dropped, and nothing
			// else is freed, unlike Unity, which unloads every asset that nothing references any
			// longer.
			foreach (string k in gone) assetCache.Remove(k);
		}

		// ---------- scenes ----------
		internal static void QueueLevel(string name, bool additive)
		{
			levelQueue.Add(new KeyValuePair<string, bool>(name, additive));
		}
		internal static bool IsLoadingLevel { get { return levelQueue.Count > 0; } }
		static void RunLevelLoads()
		{
			while (levelQueue.Count > 0)
			{
				KeyValuePair<string, bool> kv = levelQueue[0];
				levelQueue.RemoveAt(0);
				LoadLevelNow(kv.Key, kv.Value);
			}
		}
		public static void LoadLevelNow(string name, bool additive)
		{
			Action build;
			if (name == null || !Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			string bundle;
			if (SceneBundles.TryGetValue(name, out bundle) && !AssetBundle.IsLoaded(bundle))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because the asset bundle '" + bundle + "' that holds it is not loaded.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in RootObjects())
					if (!go.dontDestroyOnLoad) DestroyNow(go);
				loadedLevelName = name;
				loadedLevel = SceneOrder.IndexOf(name);
				Time.timeSinceLevelLoad = 0f;
			}
			BeginDefer();
			try
			{
				build();
			}
			catch (Exception e)
			{
				LogException(e);
			}
			finally
			{
				EndDefer();
			}
			Log("[scene] loaded " + name + (additive ? " (additive)" : ""));
			if (!additive) Broadcast("OnLevelWasLoaded", new object[] { loadedLevel });
		}

		// ---------- frames ----------
		static void RunStarts()
		{
			for (int guard = 0; guard < 100 && startQueue.Count > 0; guard++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in startQueue.ToArray())
				{
					if (mb.destroyed) { startQueue.Remove(mb); continue; }
					if (!mb.enabledActive) continue;
					startQueue.Remove(mb);
					mb.started = true;
					any = true;
					CallMessage(mb, "Start");
				}
				if (!any) break;
			}
		}
		internal static void RunPhase(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || !mb.started || !mb.enabledActive) continue;
				MethodInfo m = FindMethod(mb.GetType(), message, 0);
				if (m != null) Invoke(mb, m, null);
			}
		}

		// Runs one frame of FrameTime seconds.
		public static void Step()
		{
			WaitForRequests();
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				inFixedStep = true;
				RunPhase("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				inFixedStep = false;
				RunCoroutines(typeof(WaitForFixedUpdate));
			}
			RunStarts();
			RunPhase("Update");
			RunInvokes();
			RunCoroutines(null);
			RunPhase("LateUpdate");
			Camera.RenderFrame();
			GUI.RunFrame();
			RunCoroutines(typeof(WaitForEndOfFrame));
			ParticleAnimator.DestroySpent();
			RunDestroys();
			RunLevelLoads();
			if (moviePending)
			{
				moviePending = false;
				SendApplicationPause(true);
				SendApplicationPause(false);
			}
		}
		public static void Run(float seconds) { RunFrames((int)Math.Round(seconds / FrameTime)); }
		public static void RunFrames(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}
		// Web requests finish before the frame that reads them, so runs repeat.
		static void WaitForRequests()
		{
			foreach (WWW w in pendingRequests.ToArray()) w.WaitDone();
			pendingRequests.Clear();
		}
	}
}
