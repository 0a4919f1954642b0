// Stand-in for Unity's Resources: assets loaded by path from the Resources folder, by file extension (plain C#, not Unity's code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityStandIn;

namespace UnityEngine
{
	public static class Resources
	{
		// Loadable extensions, in the order tried when several files share a path.
		static readonly string[] extensions =
		{
			".prefab", ".txt", ".json", ".bytes", ".xml", ".csv", ".png", ".jpg", ".jpeg",
			".wav", ".ogg", ".mp3", ".mat", ".anim", ".guiskin", ".shader"
		};

		// Loaded assets by file, and the files found for a resource path (missing ones too).
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, string[]> filesByPath = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

		static string Root
		{
			get { return Host.ResourcesRoot ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		// The first asset at that path that is (or, for a component type, whose prefab root holds) that type; null if none.
		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string file in FilesFor(path))
			{
				Object fitting = Fit(LoadFile(file), systemTypeInstance);
				if (fitting != null)
				{
					return fitting;
				}
			}
			return null;
		}

		// Every loadable file in the folder (not its subfolders), by name.
		public static Object[] LoadAll(string path)
		{
			List<Object> found = new List<Object>();
			string folder = ResolveFolder(Normalize(path));
			if (folder == null)
			{
				Object single = Load(path);
				return single != null ? new Object[] { single } : new Object[0];
			}
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (Array.IndexOf(extensions, System.IO.Path.GetExtension(file).ToLowerInvariant()) < 0)
				{
					continue;
				}
				Object asset = LoadFile(file);
				if (asset != null)
				{
					found.Add(asset);
				}
			}
			return found.ToArray();
		}

		// Every object of the type: loaded assets (prefab hierarchies included) and scene objects, active or not.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Object asset in assets.Values)
			{
				GameObject go = asset as GameObject;
				if (go != null)
				{
					AddTree(go, type, found);
				}
				else if (asset != null && type.IsInstanceOfType(asset))
				{
					found.Add(asset);
				}
			}
			foreach (GameObject go in Scene.LiveObjects())
			{
				AddOne(go, type, found);
			}
			return Scene.ToTypedArray(found, type);
		}

		static void AddTree(GameObject go, Type type, List<Object> found)
		{
			AddOne(go, type, found);
			foreach (Transform child in go.transform.children)
			{
				AddTree(child.gameObject, type, found);
			}
		}

		static void AddOne(GameObject go, Type type, List<Object> found)
		{
			if (go.destroyed)
			{
				return;
			}
			if (type.IsInstanceOfType(go))
			{
				found.Add(go);
			}
			foreach (Component c in go.components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					found.Add(c);
				}
			}
		}

		// The object itself when of the type; for a component type, that component of the prefab's root.
		internal static Object Fit(Object asset, Type type)
		{
			if (asset == null)
			{
				return null;
			}
			if (type.IsInstanceOfType(asset))
			{
				return asset;
			}
			GameObject go = asset as GameObject;
			if (go == null && asset is Component)
			{
				go = ((Component)asset).gameObject;
			}
			if (go != null && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			if (go != null && type == typeof(GameObject))
			{
				return go;
			}
			return null;
		}

		static string Normalize(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim().Trim('/');
		}

		// The loadable files for a resource path (case of the names ignored when the exact one is missing).
		static string[] FilesFor(string path)
		{
			string normalized = Normalize(path);
			string[] files;
			if (filesByPath.TryGetValue(normalized, out files))
			{
				return files;
			}
			List<string> found = new List<string>();
			int slash = normalized.LastIndexOf('/');
			string folder = ResolveFolder(slash < 0 ? "" : normalized.Substring(0, slash));
			string fileName = slash < 0 ? normalized : normalized.Substring(slash + 1);
			if (folder != null && fileName.Length > 0)
			{
				string[] inFolder = Directory.GetFiles(folder);
				Array.Sort(inFolder, StringComparer.Ordinal);
				foreach (string ext in extensions)
				{
					string exact = null;
					string other = null;
					foreach (string file in inFolder)
					{
						if (!string.Equals(System.IO.Path.GetExtension(file), ext, StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}
						string stem = System.IO.Path.GetFileNameWithoutExtension(file);
						if (stem == fileName)
						{
							exact = file;
						}
						else if (other == null && string.Equals(stem, fileName, StringComparison.OrdinalIgnoreCase))
						{
							other = file;
						}
					}
					if (exact != null || other != null)
					{
						found.Add(exact ?? other);
					}
				}
			}
			files = found.ToArray();
			filesByPath[normalized] = files;
			return files;
		}

		// The folder under the root for a relative path, each name matched exactly or else ignoring case; null if none.
		static string ResolveFolder(string relative)
		{
			string current = Root;
			if (!Directory.Exists(current))
			{
				return null;
			}
			foreach (string part in relative.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				string next = System.IO.Path.Combine(current, part);
				if (!Directory.Exists(next))
				{
					next = null;
					foreach (string dir in Directory.GetDirectories(current))
					{
						if (string.Equals(System.IO.Path.GetFileName(dir), part, StringComparison.OrdinalIgnoreCase))
						{
							next = dir;
							break;
						}
					}
					if (next == null)
					{
						return null;
					}
				}
				current = next;
			}
			return current;
		}

		// Loads a file once; the same object is given back each time.
		static Object LoadFile(string file)
		{
			Object asset;
			if (assets.TryGetValue(file, out asset))
			{
				return asset;
			}
			string name = System.IO.Path.GetFileNameWithoutExtension(file);
			string ext = System.IO.Path.GetExtension(file).ToLowerInvariant();
			byte[] bytes = File.ReadAllBytes(file);
			try
			{
				switch (ext)
				{
					case ".prefab":
						asset = PrefabReader.Read(Text(bytes), name, file);
						break;
					case ".png":
					case ".jpg":
					case ".jpeg":
						asset = ImageTexture(bytes);
						break;
					case ".wav":
					case ".ogg":
					case ".mp3":
						asset = (Object)Activator.CreateInstance(typeof(AudioClip), true);
						break;
					case ".mat":
						asset = (Object)Activator.CreateInstance(typeof(Material), true);
						break;
					case ".anim":
						asset = (Object)Activator.CreateInstance(typeof(AnimationClip), true);
						break;
					case ".shader":
						asset = (Object)Activator.CreateInstance(typeof(Shader), true);
						break;
					case ".guiskin":
						string json = Text(bytes);
						asset = GUISkin.FromJson(json.Trim().Length > 0 ? json : "{}");
						break;
					default:
						asset = new TextAsset(Text(bytes), bytes);
						break;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Resources: cannot load " + file + ": " + e.Message);
				asset = null;
			}
			if (asset != null && (!(asset is GameObject) || string.IsNullOrEmpty(asset.name)))
			{
				asset.name = name;
			}
			assets[file] = asset;
			return asset;
		}

		static string Text(byte[] bytes)
		{
			using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
			{
				return reader.ReadToEnd();
			}
		}

		// A texture of the image's size (PNG or JPEG header); 1x1 for an empty placeholder.
		static Texture2D ImageTexture(byte[] bytes)
		{
			int width, height;
			if (JpegSize(bytes, out width, out height))
			{
				return new Texture2D(width, height);
			}
			return Texture2D.FromFile(bytes);
		}

		static bool JpegSize(byte[] b, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
			{
				return false;
			}
			int i = 2;
			while (i + 9 < b.Length)
			{
				if (b[i] != 0xFF)
				{
					return false;
				}
				int marker = b[i + 1];
				int length = (b[i + 2] << 8) | b[i + 3];
				bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (frame)
				{
					height = (b[i + 5] << 8) | b[i + 6];
					width = (b[i + 7] << 8) | b[i + 8];
					return width > 0 && height > 0;
				}
				i += 2 + length;
			}
			return false;
		}

		internal static void Reset()
		{
			assets.Clear();
			filesByPath.Clear();
		}
	}
}
