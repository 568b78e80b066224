// Part of the Unity engine stand-in: stands in for Unity's WWW, asset bundles, Hash128, Network, Profiler and CrashReporting.
// WWW finishes in its constructor. It reads file:// URLs from disk and sends http(s):// requests to this machine (loopback
// hosts) directly. A non-loopback http:// URL goes through the proxy named by the http_proxy environment variable when it
// is set (the run's setting that points the game's fixed server address at a stand-in on this machine); any other URL
// fails at once with an error, as when offline.
// Asset bundles are files in the stand-in's own text format. A manifest bundle holds one line per bundle:
//   <bundle name> <32 hex digit hash> [<direct dependency> ...]
// Other assets of a bundle are looked up by their path in the Resources registry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine
{
	public struct Hash128
	{
		private uint m_U32_0, m_U32_1, m_U32_2, m_U32_3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { m_U32_0 = u32_0; m_U32_1 = u32_1; m_U32_2 = u32_2; m_U32_3 = u32_3; }

		public bool isValid { get { return (m_U32_0 | m_U32_1 | m_U32_2 | m_U32_3) != 0; } }

		// 32 hex digits; anything else gives the invalid (all zero) hash.
		public static Hash128 Parse(string hashString)
		{
			uint[] l_Parts = new uint[4];
			if (hashString != null && hashString.Length == 32)
				for (int i = 0; i < 4; ++i)
					if (!uint.TryParse(hashString.Substring(i * 8, 8), System.Globalization.NumberStyles.HexNumber, null, out l_Parts[i]))
						return new Hash128();
			return new Hash128(l_Parts[0], l_Parts[1], l_Parts[2], l_Parts[3]);
		}

		public override string ToString() { return string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", m_U32_0, m_U32_1, m_U32_2, m_U32_3); }
		public override bool Equals(object obj) { return obj is Hash128 && this == (Hash128)obj; }
		public override int GetHashCode() { return (int)(m_U32_0 ^ m_U32_1 ^ m_U32_2 ^ m_U32_3); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.m_U32_0 == b.m_U32_0 && a.m_U32_1 == b.m_U32_1 && a.m_U32_2 == b.m_U32_2 && a.m_U32_3 == b.m_U32_3; }
		public static bool operator !=(Hash128 a, Hash128 b) { return !(a == b); }
	}

	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly byte[] m_Bytes;
		private readonly string m_Error;
		private AssetBundle m_AssetBundle;

		public WWW(string url) : this(url, null) { }

		// A body makes the request a form POST, as in Unity.
		public WWW(string url, byte[] postData)
		{
			this.url = url;
			try
			{
				Uri l_Uri;
				string l_Proxy = Environment.GetEnvironmentVariable("http_proxy");
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					m_Bytes = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring("file://".Length)));
				else if (Uri.TryCreate(url, UriKind.Absolute, out l_Uri) && (l_Uri.Scheme == Uri.UriSchemeHttp || l_Uri.Scheme == Uri.UriSchemeHttps)
					&& (l_Uri.IsLoopback || (l_Uri.Scheme == Uri.UriSchemeHttp && !string.IsNullOrEmpty(l_Proxy))))
					// The proxy is chosen here, never by the runtime's own http_proxy handling: loopback direct, others through it.
					using (WebClient l_Client = new WebClient { Proxy = l_Uri.IsLoopback ? null : new WebProxy(l_Proxy) })
					{
						if (postData == null)
							m_Bytes = l_Client.DownloadData(l_Uri);
						else
						{
							l_Client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
							m_Bytes = l_Client.UploadData(l_Uri, postData);
						}
					}
				else
					m_Error = "Cannot resolve destination host";
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public override bool keepWaiting { get { return false; } }
		public string error { get { return m_Error; } }
		public byte[] bytes { get { return m_Bytes ?? new byte[0]; } }
		public string text { get { return m_Bytes == null ? string.Empty : Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (m_AssetBundle == null && m_Error == null)
					m_AssetBundle = new AssetBundle(Path.GetFileName(url), text);
				return m_AssetBundle;
			}
		}

		public void Dispose() { }
	}

	public sealed class AssetBundle : Object
	{
		private readonly string m_Text;

		internal AssetBundle(string i_Name, string i_Text)
		{
			name = i_Name;
			m_Text = i_Text;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			if (typeof(T) == typeof(AssetBundleManifest))
				return name == "AssetBundleManifest" ? new AssetBundleManifest(m_Text) as T : null;
			return Resources.Load(name, typeof(T)) as T;
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			return new AssetBundleRequest(LoadAsset<T>(name));
		}

		// Nothing is held by a bundle, so unloading frees nothing.
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class AssetBundleManifest : Object
	{
		private readonly Dictionary<string, Hash128> m_Hashes = new Dictionary<string, Hash128>();
		private readonly Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();

		internal AssetBundleManifest(string i_Text)
		{
			name = "AssetBundleManifest";
			foreach (string l_Line in i_Text.Split('\n'))
			{
				string[] l_Words = l_Line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				if (l_Words.Length < 2)
					continue;
				m_Hashes[l_Words[0]] = Hash128.Parse(l_Words[1]);
				string[] l_Dependencies = new string[l_Words.Length - 2];
				Array.Copy(l_Words, 2, l_Dependencies, 0, l_Dependencies.Length);
				m_Dependencies[l_Words[0]] = l_Dependencies;
			}
		}

		// An unknown bundle has the invalid hash and no dependencies.
		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			Hash128 l_Hash;
			m_Hashes.TryGetValue(assetBundleName, out l_Hash);
			return l_Hash;
		}

		public string[] GetDirectDependencies(string assetBundleName)
		{
			string[] l_Dependencies;
			return m_Dependencies.TryGetValue(assetBundleName, out l_Dependencies) ? (string[])l_Dependencies.Clone() : new string[0];
		}
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object i_Asset) { asset = i_Asset; }

		public Object asset { get; private set; }
	}

	public struct NetworkPlayer
	{
		// The first IPv4 address of an interface that is up and not loopback, else the loopback address.
		public string ipAddress
		{
			get
			{
				foreach (NetworkInterface l_Interface in NetworkInterface.GetAllNetworkInterfaces())
					if (l_Interface.OperationalStatus == OperationalStatus.Up && l_Interface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
						foreach (UnicastIPAddressInformation l_Address in l_Interface.GetIPProperties().UnicastAddresses)
							if (l_Address.Address.AddressFamily == AddressFamily.InterNetwork)
								return l_Address.Address.ToString();
				return IPAddress.Loopback.ToString();
			}
		}
	}

	public class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	}
}

namespace UnityEngine.Profiling
{
	// Memory figures of this managed process: the GC heap stands for Unity's heaps.
	public static class Profiler
	{
		public static long GetMonoHeapSizeLong() { return GC.GetTotalMemory(false); }
		public static long GetMonoUsedSizeLong() { return GC.GetTotalMemory(false); }
		public static long GetTotalAllocatedMemoryLong() { return GC.GetTotalMemory(false); }
		public static long GetTotalReservedMemoryLong() { return Environment.WorkingSet; }
		public static long GetTotalUnusedReservedMemoryLong() { return Math.Max(0L, Environment.WorkingSet - GC.GetTotalMemory(false)); }
		public static uint GetTempAllocatorSize() { return 0; }
		public static long GetRuntimeMemorySizeLong(Object o) { return 0; }
	}
}

namespace UnityEngine.CrashLog
{
	// No crash reports are sent from the stand-in.
	public static class CrashReporting
	{
		public static void Init(string cloudProjectId, string appVersion = "", string appName = "") { }
	}
}
