// Stand-in for the engine's Application, Debug, Resources and TextAsset. The data folder is the
// setting JUMPROPE_DATA; resources are the files in Resources/ beside the program.
// Written for this project; not the engine's code.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>The setting JUMPROPE_DATA, else a folder in the user's local data.</summary>
		public static string persistentDataPath
		{
			get {
				string path = Environment.GetEnvironmentVariable("JUMPROPE_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JumpRope");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }
		public static void CaptureScreenshot(string fileName) { Console.WriteLine("[screenshot] " + fileName); }
		public static void LoadLevel(int index) { Console.WriteLine("[load level] " + index); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		/// <summary>The file Resources/path.* beside the program, or null.</summary>
		public static T Load<T>(string path) where T : Object
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			Object asset = typeof(T) == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(file) } : (Object)Activator.CreateInstance(typeof(T));
			asset.name = Path.GetFileName(path);
			return asset as T;
		}
	}
}
