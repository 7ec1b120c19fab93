// Stand-in for the Unity engine: UnityWebRequest, download handlers, WWW and WWWForm handed on to HttpClient (local paths read from disk); AssetBundle as a plain file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;
		public bool isDone { get; internal set; }
		public virtual byte[] data => m_Data;
		public virtual string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
		internal virtual void Receive(byte[] bytes) { m_Data = bytes; isDone = true; }
		public void Dispose() { }
	}
	public sealed class DownloadHandlerBuffer : DownloadHandler { public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text; }
	public sealed class DownloadHandlerFile : DownloadHandler
	{
		readonly string path; readonly bool append;
		public DownloadHandlerFile(string path) { this.path = path; }
		public DownloadHandlerFile(string path, bool append) { this.path = path; this.append = append; }
		public bool removeFileOnAbort { get; set; }
		internal override void Receive(byte[] bytes)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			// The whole body is written only once the response is complete, while Unity streams to
			// the file during the download. removeFileOnAbort has no effect here.
			using (var f = new FileStream(path, append ? FileMode.Append : FileMode.Create)) f.Write(bytes, 0, bytes.Length);
			isDone = true;
		}
		public override byte[] data => null;
		public override string text => null;
	}
	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D tex;
		public DownloadHandlerTexture() { }
		/// <summary>
		/// The readable flag is ignored; the texture is made on first access through the LoadImage
		/// stub.
		/// </summary>
		public DownloadHandlerTexture(bool readable) { }
		public Texture2D texture { get { if (tex == null && m_Data != null) { tex = new Texture2D(2, 2); tex.LoadImage(m_Data); } return tex; } }
		public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
	}
	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		AssetBundle bundle; readonly string url;
		public DownloadHandlerAssetBundle(string url, uint crc) { this.url = url; }
		public DownloadHandlerAssetBundle(string url, uint version, uint crc) { this.url = url; }
		/// <summary>
		/// The crc and version are ignored, while Unity verifies a nonzero CRC.
		/// </summary>
		public AssetBundle assetBundle => bundle ?? (m_Data == null ? null : bundle = AssetBundle.LoadFromMemory(m_Data, Path.GetFileName(url)));
		public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
	}
	public class UploadHandler : IDisposable { internal byte[] m_Data; public byte[] data => m_Data; public string contentType { get; set; } public void Dispose() { } }
	public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { m_Data = data; } }

	public class UnityWebRequestAsyncOperation : AsyncOperation { public UnityWebRequest webRequest { get; internal set; } }

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
		public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT";
		static readonly HttpClient client = new HttpClient();
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
		Task<(long code, byte[] body, Dictionary<string, string> headers, string error)> task;
		UnityWebRequestAsyncOperation op;
		bool finished;
		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public int timeout { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public Result result { get; private set; }
		public bool isNetworkError => isDone && result == Result.ConnectionError;
		public bool isHttpError => isDone && result == Result.ProtocolError;
		/// <summary>
		/// Jumps from 0 to 1 at completion, while Unity reports fractional progress as bytes
		/// arrive.
		/// </summary>
		public float downloadProgress => isDone ? 1f : 0f;
		public ulong downloadedBytes => (ulong)(downloadHandler?.data?.Length ?? 0);
		public bool isDone { get { if (!finished && task != null && task.IsCompleted) Complete(); return finished; } }

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
		public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
		public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));
		public static UnityWebRequest Post(string uri, string postData) => PostRaw(uri, Encoding.UTF8.GetBytes(EscapeForm(postData)), "application/x-www-form-urlencoded");
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) => PostRaw(uri, Encoding.UTF8.GetBytes(string.Join("&", formFields.Select(kv => EscapeURL(kv.Key) + "=" + EscapeURL(kv.Value)))), "application/x-www-form-urlencoded");
		static string EscapeForm(string s) => s ?? "";
		static UnityWebRequest PostRaw(string uri, byte[] data, string type) => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(data) { contentType = type });
		public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0u);
		public static UnityWebRequest GetAssetBundle(string uri, uint crc) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => GetAssetBundle(uri, crc);
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

		public void SetRequestHeader(string name, string value) => headers[name] = value;
		public string GetResponseHeader(string name) => responseHeaders.FirstOrDefault(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
		public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (op != null) return op;
			op = new UnityWebRequestAsyncOperation { webRequest = this };
			op.doneCheck = () => isDone;
			task = Run();
			return op;
		}
		[Obsolete] public UnityWebRequestAsyncOperation Send() => SendWebRequest();
		public void Abort() { if (!finished) { finished = true; error = "Request aborted"; result = Result.ConnectionError; } }
		public void Dispose() { }

		void Complete()
		{
			var r = task.Result;
			finished = true;
			responseCode = r.code;
			responseHeaders = r.headers;
			if (r.error != null) { error = r.error; result = Result.ConnectionError; }
			else if (r.code >= 400) { error = "HTTP/1.1 " + r.code + " " + (HttpStatusCode)(int)r.code; result = Result.ProtocolError; }
			else result = Result.Success;
			if (r.body != null && downloadHandler != null && result != Result.ConnectionError) { try { downloadHandler.Receive(r.body); } catch (Exception e) { error = e.Message; result = Result.DataProcessingError; } }
		}

		async Task<(long, byte[], Dictionary<string, string>, string)> Run()
		{
			var hdrs = new Dictionary<string, string>();
			if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.IsFile)
			{
				var path = uri != null && uri.IsFile ? uri.LocalPath : url;
				if (!File.Exists(path)) return (0, null, hdrs, "Cannot connect to destination host");
				if (method == kHttpVerbHEAD) { hdrs["Content-Length"] = new FileInfo(path).Length.ToString(); return (200, null, hdrs, null); }
				if (method != kHttpVerbGET) return (0, null, hdrs, "Cannot connect to destination host");
				var bytes = File.ReadAllBytes(path);
				if (headers.TryGetValue("Range", out var range) && range.StartsWith("bytes=") && long.TryParse(range.Substring(6).Split('-')[0], out var from) && from > 0)
					bytes = bytes.Skip((int)Math.Min(from, bytes.Length)).ToArray();
				return (200, bytes, hdrs, null);
			}
			try
			{
				var req = new HttpRequestMessage(new HttpMethod(method), uri);
				if (uploadHandler?.data != null)
				{
					req.Content = new ByteArrayContent(uploadHandler.data);
					if (uploadHandler.contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
				}
				foreach (var kv in headers)
				{
					if (kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && req.Content != null) { req.Content.Headers.Remove(kv.Key); req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value); }
					else req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
				}
				// A timeout of 0 falls back to 100 seconds here, while in Unity 0 means no
				// timeout.
				using (var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromSeconds(100)))
				using (var resp = await client.SendAsync(req, cts.Token).ConfigureAwait(false))
				{
					foreach (var h in resp.Headers.Concat(resp.Content.Headers)) hdrs[h.Key] = string.Join(", ", h.Value);
					var body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					return ((long)resp.StatusCode, body, hdrs, null);
				}
			}
			catch (Exception e) { return (0, null, hdrs, e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host"); }
		}
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
		public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
	}
	public static class UnityWebRequestAssetBundle
	{
		public static UnityWebRequest GetAssetBundle(string uri, uint crc = 0) => UnityWebRequest.GetAssetBundle(uri, crc);
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => UnityWebRequest.GetAssetBundle(uri, crc);
	}
}

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest req;
		public WWW(string url) { req = UnityWebRequest.Get(url); req.SendWebRequest(); }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			req = postData == null ? UnityWebRequest.Get(url) : new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(postData));
			if (headers != null) foreach (var kv in headers) req.SetRequestHeader(kv.Key, kv.Value);
			req.SendWebRequest();
		}
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
		public override bool keepWaiting => !req.isDone;
		public bool isDone => req.isDone;
		public string url => req.url;
		/// <summary>
		/// Only 0 or 1, as with downloadProgress.
		/// </summary>
		public float progress => req.isDone ? 1f : 0f;
		public string error => req.isDone ? req.error : null;
		public string text => req.isDone ? req.downloadHandler?.text ?? "" : "";
		public byte[] bytes => req.isDone ? req.downloadHandler?.data ?? new byte[0] : new byte[0];
		public Dictionary<string, string> responseHeaders => req.GetResponseHeaders();
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public AssetBundle assetBundle => AssetBundle.LoadFromMemory(bytes, System.IO.Path.GetFileName(url));
		public void Dispose() => req.Dispose();
	}

	public class AssetBundleCreateRequest : AsyncOperation { internal AssetBundle m_Bundle; public AssetBundle assetBundle => m_Bundle; }

	// An asset bundle is just its file: asset names are not known, and loaded assets are blank placeholders.
	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0);
		/// <summary>
		/// The crc and offset are ignored and the file is never read, so any existing file opens.
		/// Unity checks a nonzero CRC and fails on a file that is not a bundle.
		/// </summary>
		public static AssetBundle LoadFromFile(string path, uint crc) => File.Exists(path) ? Open(Path.GetFileName(path)) : null;
		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) => LoadFromFile(path, crc);
		/// <summary>
		/// Completes before returning, while Unity loads over later frames.
		/// </summary>
		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc = 0) { var r = new AssetBundleCreateRequest { m_Bundle = LoadFromFile(path, crc) }; r.Finish(); return r; }
		public static AssetBundle LoadFromMemory(byte[] binary, uint crc = 0) => binary == null ? null : Open("bundle");
		internal static AssetBundle LoadFromMemory(byte[] binary, string name) => binary == null ? null : Open(name);
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc = 0) { var r = new AssetBundleCreateRequest { m_Bundle = LoadFromMemory(binary, crc) }; r.Finish(); return r; }
		static AssetBundle Open(string name) => new AssetBundle { name = name };
		public string[] GetAllAssetNames() => new string[0];
		public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
		public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
		public Object LoadAsset(string name, Type type)
		{
			if (type == typeof(Object))
			{
				var ext = Path.GetExtension(name).ToLowerInvariant();
				type = ext == ".png" || ext == ".jpg" ? typeof(Texture2D) : ext == ".mp3" || ext == ".wav" || ext == ".ogg" ? typeof(AudioClip) : ext == ".mat" ? typeof(Material) : ext == ".txt" || ext == ".bytes" || ext == ".json" ? typeof(TextAsset) : typeof(GameObject);
			}
			// Any name yields a placeholder, while Unity returns null for an asset that is not in
			// the bundle.
			return Resources.Placeholder(Path.GetFileNameWithoutExtension(name), type);
		}
		public void Unload(bool unloadAllLoadedObjects) => m_Destroyed = true;
	}
}
