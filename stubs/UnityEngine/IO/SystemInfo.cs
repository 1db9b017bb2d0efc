// Stand-in for UnityEngine.SystemInfo, SystemLanguage, RuntimePlatform, NetworkReachability, ThreadPriority, Network and NetworkPlayer (Unity 4 API shape).
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
    public enum SystemLanguage {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, Unknown = 40
    }

    public enum RuntimePlatform {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WiiPlayer = 6, WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, NaCl = 12, LinuxPlayer = 13,
        FlashPlayer = 15, MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21, BB10Player = 22,
        TizenPlayer = 23, PSP2 = 24, PS4 = 25, PSMPlayer = 26, XboxOne = 27
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    // Fixed facts, so that runs are the same on every machine.
    public sealed class SystemInfo {
        // Stable for a machine and data folder: a SHA-1 of the two, in hex.
        public static string deviceUniqueIdentifier {
            get {
                string seed = System.Environment.MachineName + "|" + (Application.persistentDataPath ?? "");
                byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
                StringBuilder b = new StringBuilder();
                foreach (byte x in h) b.Append(x.ToString("x2"));
                return b.ToString();
            }
        }
        /// <summary>
        /// The stub always reports 2048 MB and 4 processors, whereas Unity reports what the device
        /// actually has.
        /// </summary>
        public static int systemMemorySize { get { return 2048; } }
        public static int processorCount { get { return 4; } }
    }

    public struct NetworkPlayer {
        /// <summary>
        /// This is always the loopback address, whereas Unity gives the address of the machine's
        /// network interface.
        /// </summary>
        public string ipAddress { get { return "127.0.0.1"; } }
    }

    public sealed class Network {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }
}
