// Stand-in for the Unity engine's WWW and AssetBundle (not rebuilt). WWW is a real HTTP GET; a
// request finishes by the next frame. An asset bundle is a zip: each entry one asset named by its
// file name; .txt/.xml a TextAsset, .png a Texture2D, .wav an AudioClip, .unity a scene, anything
// else a GameObject whose lines read "path|tag|MeshRenderer or SkinnedMeshRenderer|shader|texture"
// ("." the object itself, "a/b" a child). A bundle from a url whose bundle is still loaded is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		static readonly List<WWW> pending = new List<WWW>();
		readonly Task<byte[]> task;
		string m_error;
		AssetBundle bundle;
		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			task = Fetch();
			lock (pending) pending.Add(this);
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 version) { return new WWW(url); }

		async Task<byte[]> Fetch()
		{
			try
			{
				HttpResponseMessage response = await http.GetAsync(url);
				if (response.IsSuccessStatusCode) return await response.Content.ReadAsByteArrayAsync();
				m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { m_error = e.Message; }
			return null;
		}

		public bool isDone { get { return task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_error : null; } }
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle != null || !isDone || m_error != null) return bundle;
				// As in the engine, a bundle can't be loaded again while it is still loaded.
				if (AssetBundle.loaded.Any(b => b.name == url)) { Debug.LogError("The AssetBundle " + url + " can't be loaded because it is already loaded"); return null; }
				return bundle = new AssetBundle(task.Result) { name = url };
			}
		}
		public void Dispose() { }

		internal static void WaitPending()
		{
			WWW[] all;
			lock (pending) { all = pending.ToArray(); pending.Clear(); }
			foreach (WWW w in all) w.task.Wait(TimeSpan.FromSeconds(30));
		}
	}

	public class AssetBundle : Object
	{
		internal static List<AssetBundle> loaded = new List<AssetBundle>();
		internal HashSet<string> scenes = new HashSet<string>();
		readonly List<string> names = new List<string>();
		readonly List<Object> assets = new List<Object>();

		internal AssetBundle(byte[] zip)
		{
			using (ZipArchive archive = new ZipArchive(new MemoryStream(zip)))
				foreach (ZipArchiveEntry entry in archive.Entries)
				{
					string text = new StreamReader(entry.Open()).ReadToEnd();
					string name = Path.GetFileNameWithoutExtension(entry.Name);
					names.Add(entry.FullName.ToLowerInvariant());
					switch (Path.GetExtension(entry.Name).ToLowerInvariant())
					{
						case ".txt": case ".xml": assets.Add(new TextAsset { name = name, text = text }); break;
						case ".png": assets.Add(new Texture2D { name = name }); break;
						case ".wav": assets.Add(new AudioClip { name = name }); break;
						case ".unity": scenes.Add(name); break;
						default: assets.Add(Prefab(name, text)); break;
					}
				}
			loaded.Add(this);
		}

		static GameObject Prefab(string name, string text)
		{
			GameObject root = new GameObject(name, true);
			foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
			{
				string[] p = line.Split('|');
				GameObject go = root;
				if (p[0] != ".")
					foreach (string part in p[0].Split('/'))
					{
						Transform child = go.transform.children.FirstOrDefault(c => c.gameObject.name == part);
						if (child == null) { child = new GameObject(part, true).transform; child.parent = go.transform; }
						go = child.gameObject;
					}
				if (p.Length > 1 && p[1].Length > 0) go.tag = p[1];
				if (p.Length > 3)
				{
					Renderer r = p[2] == "SkinnedMeshRenderer" ? go.AddComponent<SkinnedMeshRenderer>() : (Renderer)go.AddComponent<MeshRenderer>();
					r.sharedMaterial = new Material(Shader.Find(p[3]));
					if (p.Length > 4) r.sharedMaterial.SetTexture("_MainTex", new Texture2D { name = p[4] });
				}
			}
			return root;
		}

		public string[] GetAllAssetNames() { return names.ToArray(); }
		public string[] GetAllScenePaths() { return scenes.ToArray(); }
		public Object[] LoadAllAssets() { return assets.ToArray(); }
		public Object LoadAsset(string name) { return assets.FirstOrDefault(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)); }
		public void Unload(bool unloadAllLoadedObjects)
		{
			loaded.Remove(this);
			if (unloadAllLoadedObjects) foreach (Object a in assets) Host.DestroyNow(a);
		}
	}
}
