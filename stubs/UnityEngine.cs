// Stand-in for the Unity engine (not rebuilt): a plain in-process frame loop with the members the
// game's scripts call, and a host side (Host) that the example and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		string m_name = "";
		internal bool destroyed;

		/// <summary>A component's name is its object's.</summary>
		public string name
		{
			get { return this is Component c ? c.gameObject.name : m_name; }
			set { if (this is Component c) c.gameObject.name = value; else m_name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return Host.Clone(go);
			Object copy = (Object)original.MemberwiseClone();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static void Destroy(Object obj) { if (obj != null) Host.pendingDestroy.Add(obj); }
		public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
		/// <summary>
		/// This stub ignores allowDestroyingAssets and passes every object to Host.DestroyNow,
		/// whereas Unity refuses to destroy an asset unless that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Host.DestroyNow(obj); }
		/// <summary>
		/// Unity also accepts a component and keeps its GameObject's hierarchy; this stub ignores
		/// any argument that is not a GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { if (obj is GameObject go) go.transform.root.gameObject.keep = true; }

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Host.Live())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType(typeof(T)) as T; }
	}

	public partial class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool keep, asset;
		public string tag = "Untagged";
		public Transform transform;
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Host.objects.Add(this);
		}
		internal GameObject(string name, bool asset) : this(name) { this.asset = asset; if (asset) Host.objects.Remove(this); }

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			active = value;
			if (activeInHierarchy) Host.AwakeAll(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy && c is MonoBehaviour mb) Host.Awake(mb);
			return c;
		}
		public T GetComponent<T>() where T : class { return components.FirstOrDefault(c => c is T && !c.destroyed) as T; }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
		public T[] GetComponentsInChildren<T>() where T : class
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Host.Hierarchy(this))
				found.AddRange(go.components.Where(c => c is T && !c.destroyed).Cast<T>());
			return found.ToArray();
		}

		public static GameObject Find(string name) { return Host.Live().FirstOrDefault(g => g.activeInHierarchy && g.name == name); }
		public static GameObject FindGameObjectWithTag(string tag) { return Host.Live().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.Live().Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
	}

	public partial class Transform : Component
	{
		Transform m_parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if (m_parent != null) m_parent.children.Remove(this);
				m_parent = value;
				if (value != null) value.children.Add(this);
				if (gameObject.activeInHierarchy) Host.AwakeAll(gameObject);
			}
		}
		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Quaternion rotation { get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; } }
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public object StartCoroutine(IEnumerator routine) { return Host.Run(this, null, routine); }
		public object StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public object StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Host.Method(GetType(), methodName);
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Host.Run(this, methodName, routine);
		}
		public void StopCoroutine(string methodName)
		{
			Host.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool instanced;
		public Material material
		{
			get
			{
				if (!instanced && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); instanced = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Material : Object
	{
		public Shader shader;
		public Color color;
		public int renderQueue;
		Dictionary<string, object> props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source)
		{
			shader = source.shader; color = source.color; renderQueue = source.renderQueue;
			name = source.name; props = new Dictionary<string, object>(source.props);
		}
		public void SetTexture(string prop, Texture tex) { props[prop] = tex; }
		public Texture GetTexture(string prop) { object v; return props.TryGetValue(prop, out v) ? v as Texture : null; }
		public void SetFloat(string prop, float value) { props[prop] = value; }
	}

	/// <summary>Shader.Find always finds: this engine holds every shader by its name.</summary>
	public class Shader : Object
	{
		static Dictionary<string, Shader> all = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			Shader s;
			if (!all.TryGetValue(name, out s)) all[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }
	public class TextAsset : Object { public string text; }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool isPlaying;
		public void Play() { isPlaying = true; Host.audio.Add("play " + clip.name); }
		public void Stop() { if (isPlaying) Host.audio.Add("stop " + clip.name); isPlaying = false; }
	}

	public class Camera : Behaviour { }
	public class FlareLayer : Behaviour { }

	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	public class HideInInspector : Attribute { }

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone;
		public float progress;
	}

	public static class Debug
	{
		/// <summary>Messages are dropped; errors go to the standard error.</summary>
		public static void Log(object message) { }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public static class Time
	{
		public static float time, deltaTime;
		public static int frameCount;
	}

	public enum KeyCode { None, Space }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
	}

	public static class Input
	{
		/// <summary>
		/// An axis the host has set no value for gives 0 here, unlike Unity, which throws an
		/// ArgumentException for an axis that is not set up in its input manager.
		/// </summary>
		public static float GetAxis(string axis) { float v; return Host.axes.TryGetValue(axis, out v) ? v : 0f; }
		public static bool GetKeyDown(KeyCode key) { return Host.keys.Contains(key) && !Host.lastKeys.Contains(key); }
		public static Vector3 mousePosition { get { return Host.mousePosition; } }
		public static int touchCount { get { return Host.touches.Count; } }
		public static Touch[] touches { get { return Host.touches.ToArray(); } }
		public static Touch GetTouch(int index) { return Host.touches[index]; }
	}

	/// <summary>
	/// A fixed, settable field in this stub; in Unity, width is read-only and reports the real
	/// screen or window width.
	/// </summary>
	public static class Screen { public static int width = 1024; }

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application
	{
		public static int targetFrameRate;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string installerName = "";
		/// <summary>
		/// Only scenes of bundles still in AssetBundle.loaded count here, whereas Unity also
		/// returns true for scenes listed in the build settings.
		/// </summary>
		public static bool CanStreamedLevelBeLoaded(string levelName) { return AssetBundle.loaded.Any(b => b.scenes.Contains(levelName)); }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// The values live only in this dictionary for the life of the process, whereas Unity
		/// writes PlayerPrefs to persistent storage.
		/// </summary>
		internal static Dictionary<string, string> values = new Dictionary<string, string>();
		public static void SetString(string key, string value) { values[key] = value; }
		public static string GetString(string key, string defaultValue) { string v; return values.TryGetValue(key, out v) ? v : defaultValue; }
	}

	public class LightmapData { }
	public class LightProbes : Object { }
	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps;
		public static LightProbes lightProbes;
	}
	public static class RenderSettings
	{
		public static Color ambientLight;
		public static Material skybox;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation { progress = 0.9f };
			Host.pendingScenes.Add(Tuple.Create(sceneName, op));
			return op;
		}
	}
}

// A namespace exists for a using only while a type stands in it.
namespace UnityEngine.UI { internal class Placeholder { } }
namespace UnityEngine.EventSystems { internal class Placeholder { } }
namespace UnityEngine.Networking { internal class Placeholder { } }
