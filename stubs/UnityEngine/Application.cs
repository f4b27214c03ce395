// Stand-in for the Unity engine: Application, SystemInfo (this machine), Screen, Cursor, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        /// <summary>
        /// Only these twelve languages and Unknown, numbered from 0 in this order; Unity's enum
        /// lists many more languages, so the same number names another language there.
        /// </summary>
        Arabic, Chinese, English, French, German, Hindi, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class Application
    {
        public static RuntimePlatform platform => Host.Platform;
        public static NetworkReachability internetReachability => Host.Reachability;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// A fixed Game folder under the home directory, created on each read; Unity builds this
        /// path from the company and product names.
        /// </summary>
        public static string persistentDataPath => HomeFolder(".config/unity3d/Game");
        /// <summary>
        /// Under the home directory and created on each read; Unity gives the data folder beside
        /// the player's executable.
        /// </summary>
        public static string dataPath => HomeFolder(".local/share/Game/Game_Data");

        // From LANG, e.g. "fr_FR.UTF-8" -> French; codes in SystemLanguage's order.
        static readonly string[] languageCodes = { "ar", "zh", "en", "fr", "de", "hi", "it", "ja", "ko", "pt", "ru", "es" };
        public static SystemLanguage systemLanguage
        {
            get
            {
                string code = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('_', '.', '-')[0].ToLowerInvariant();
                int i = Array.IndexOf(languageCodes, code);
                return i < 0 ? SystemLanguage.Unknown : (SystemLanguage)i;
            }
        }

        // No browser here: the address is printed.
        public static void OpenURL(string url) => Host.Log("[open-url] " + url);
        // The host ends the run (Host.Quit); the player asking to quit changes nothing in between.
        public static void Quit() { }
        public static void CancelQuit() { }

        static string HomeFolder(string relative)
        {
            string home = Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string path = Path.Combine(home, relative);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; } = Read("/etc/machine-id")
            ?? Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName))).ToLowerInvariant();
        public static string deviceModel { get; } = Read("/sys/class/dmi/id/product_name") ?? "n/a";
        public static DeviceType deviceType => Host.Platform == RuntimePlatform.Android || Host.Platform == RuntimePlatform.IPhonePlayer ? DeviceType.Handheld : DeviceType.Desktop;
        // As Unity writes it on Linux: the kernel's major.minor, e.g. "Linux 6.1 Debian GNU/Linux 12 64bit".
        public static string operatingSystem { get; } = "Linux " + string.Join(".", (Read("/proc/sys/kernel/osrelease") ?? "").Split('.', '-').Take(2)) + " " + Distro() + (Environment.Is64BitOperatingSystem ? " 64bit" : " 32bit");
        public static string processorType { get; } = Field("/proc/cpuinfo", "model name") ?? RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize { get; } = int.TryParse(Field("/proc/meminfo", "MemTotal:")?.Split(' ')[0], out int kb) ? kb / 1024 : 0;
        // Nothing is drawn here: no graphics device, as Unity reports when run without graphics.
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsMemorySize => 0;
        public static int graphicsShaderLevel => 0;
        public static int maxTextureSize => 0;
        public static bool supportsShadows => false;
        public static bool supportsImageEffects => true;
        public static bool supportsAccelerometer => false;
        public static bool supportsGyroscope => false;
        public static bool supportsLocationService => false;

        static string Read(string path)
        {
            try { string s = File.ReadAllText(path).Trim(); return s.Length > 0 ? s : null; }
            catch (Exception) { return null; }
        }

        // The value of the first "key: value" (or key=value) line.
        static string Field(string path, string key)
        {
            string line = Read(path)?.Split('\n').FirstOrDefault(l => l.StartsWith(key));
            return line?.Substring(line.IndexOfAny(new[] { ':', '=' }) + 1).Trim().Trim('"');
        }

        static string Distro()
        {
            string name = Field("/etc/os-release", "NAME="), version = Field("/etc/os-release", "VERSION_ID=");
            return ((name ?? "Unknown") + " " + version).Trim();
        }
    }

    public static class Screen
    {
        // The frame buffer's size where there is one, else Unity's default player window.
        static readonly int[] size = FrameBuffer() ?? new[] { 1024, 768 };
        static int[] FrameBuffer()
        {
            try { return File.ReadAllText("/sys/class/graphics/fb0/virtual_size").Trim().Split(',').Select(int.Parse).ToArray(); }
            catch (Exception) { return null; }
        }
        public static int width => size[0];
        public static int height => size[1];
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    // Kept in persistentDataPath/prefs, one "type<TAB>key<TAB>value" line each (%-escaped), read at first use.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string file;

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                file = Path.Combine(Application.persistentDataPath, "prefs");
                prefs = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var line in File.ReadAllLines(file))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Uri.UnescapeDataString(p[1]), value = Uri.UnescapeDataString(p[2]);
                        prefs[key] = p[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
                            : p[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
                    }
                return prefs;
            }
        }

        internal static void Unload() => prefs = null;
        static string Escape(string s) => s.Replace("%", "%25").Replace("\t", "%09").Replace("\n", "%0A").Replace("\r", "%0D");

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetFloat(string key, float value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value ?? "";

        /// <summary>
        /// Prefs reach the file only through this call; Unity also writes them when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            var lines = Prefs.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key)
                + "\t" + Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines);
        }
    }

    // Assets shipped beside the program in Resources/.
    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        // The folder's materials (*.mat), by file name.
        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Where(f => Path.GetExtension(f) == ".mat").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (Object)new Material { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }

        // A text asset: the file Resources/<path>.<any extension>.
        public static T Load<T>(string path) where T : Object
        {
            // Any type other than TextAsset or one of its base classes gives null here even when
            // the file exists; Unity loads other asset types too.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            return file == null ? null : (T)(Object)new TextAsset(File.ReadAllText(file)) { name = name };
        }

        /// <summary>
        /// Frees nothing; Unity unloads the assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
