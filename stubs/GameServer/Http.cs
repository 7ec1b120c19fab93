// Stand-in for the game's servers: the HTTP pages the game calls (version, levels, Elbi's dog, asset
// bundle files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace GameServer
{
	public static class Http
	{
		const string LevelsFile = "levels.json";
		static HttpListener s_listener;
		// Dog level per Facebook id.
		static Dictionary<string, int> s_levels;

		public static void Start(int port)
		{
			s_levels = Program.ReadJson<Dictionary<string, int>>(LevelsFile);
			s_listener = new HttpListener();
			s_listener.Prefixes.Add("http://" + Program.Address + ":" + port + "/");
			s_listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext context = s_listener.GetContext();
					ThreadPool.QueueUserWorkItem(_ => Handle(context));
				}
			}) { IsBackground = true }.Start();
		}

		static void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			try
			{
				string path = request.Url.AbsolutePath.TrimStart('/');
				if (path == "versiong.php")
				{
					if (string.IsNullOrEmpty(request.QueryString["platform"]))
						response.StatusCode = 400;
					else
						Write(response, "application/json", JsonSerializer.Serialize(new Dictionary<string, string> { { "version", Program.Version } }));
				}
				else if (path == "user/set_level.php")
					SetLevel(request, response);
				else if (path == "user/get_level.php")
					GetLevel(request, response);
				else if (path == "elbi/dog_info.php")
					DogInfo(request, response);
				else if (path == "elbi/dog.png")
					Write(response, "image/png", File.ReadAllBytes(Program.DataFile("elbi", "dog.png")));
				else if (path.StartsWith("assetbundles/"))
					AssetBundle(request, response, path.Split('/').Skip(1).ToArray());
				else
					response.StatusCode = 404;
			}
			catch (Exception ex)
			{
				WelmeTix.Logger.LogError("GameServer http: " + ex);
				response.StatusCode = 500;
			}
			finally
			{
				try { response.Close(); } catch (Exception) { }
			}
		}

		// Form fields fb_id, fb_token, level (ExperienceManager.SendAnimalLevel).
		static void SetLevel(HttpListenerRequest request, HttpListenerResponse response)
		{
			var form = HttpUtility.ParseQueryString(ReadBody(request));
			int level;
			if (string.IsNullOrEmpty(form["fb_id"]) || form["fb_token"] == null || !int.TryParse(form["level"], out level))
			{
				response.StatusCode = 400;
				return;
			}
			lock (Program.Sync)
			{
				s_levels[form["fb_id"]] = level;
				Program.WriteJson(LevelsFile, s_levels);
			}
			Write(response, "application/json", "{}");
		}

		// Body: JSON array of Facebook ids; answer: JSON object id -> level, -1 for an id with no level (the game skips those).
		static void GetLevel(HttpListenerRequest request, HttpListenerResponse response)
		{
			List<string> ids;
			try
			{
				ids = JsonSerializer.Deserialize<List<string>>(ReadBody(request));
			}
			catch (JsonException)
			{
				ids = null;
			}
			if (ids == null)
			{
				response.StatusCode = 400;
				return;
			}
			var levels = new Dictionary<string, int>();
			lock (Program.Sync)
			{
				foreach (string id in ids)
				{
					int level;
					if (id != null)
						levels[id] = s_levels.TryGetValue(id, out level) ? level : -1;
				}
			}
			Write(response, "application/json", JsonSerializer.Serialize(levels));
		}

		// ShopElbi's DogInfo: image, name, sex (0 male, 1 female), age {year, month}, location; "{server}"
		// in the file stands for this server's address.
		static void DogInfo(HttpListenerRequest request, HttpListenerResponse response)
		{
			string info = File.ReadAllText(Program.DataFile("elbi", "dog_info.json"));
			Write(response, "application/json", info.Replace("{server}", request.Url.GetLeftPart(UriPartial.Authority)));
		}

		// assetbundles/<platform>/<version>/<name>: the file under the data folder's assetbundles (the
		// default data's when the data folder has no assetbundles folder) with that path, or with just
		// that name; "Range: bytes=N-" resumes with 206.
		static void AssetBundle(HttpListenerRequest request, HttpListenerResponse response, string[] parts)
		{
			string root = Path.Combine(Program.DataFolder, "assetbundles");
			if (!Directory.Exists(root))
				root = Path.Combine(Program.DefaultDataFolder, "assetbundles");
			string file = null;
			if (parts.Length == 3 && !parts.Any(t => t == "" || t == "." || t == ".."))
			{
				file = Path.Combine(root, parts[0], parts[1], parts[2]);
				if (!File.Exists(file))
					file = Path.Combine(root, parts[2]);
			}
			if (file == null || !File.Exists(file))
			{
				response.StatusCode = 404;
				return;
			}
			using (FileStream stream = File.OpenRead(file))
			{
				long start = 0, end = stream.Length - 1;
				string range = request.Headers["Range"];
				response.AddHeader("Accept-Ranges", "bytes");
				if (range != null && range.StartsWith("bytes="))
				{
					string[] bounds = range.Substring(6).Split('-');
					start = long.Parse(bounds[0]);
					if (bounds.Length > 1 && bounds[1] != "")
						end = Math.Min(end, long.Parse(bounds[1]));
					if (start > end)
					{
						response.StatusCode = 416;
						response.AddHeader("Content-Range", "bytes */" + stream.Length);
						return;
					}
					response.StatusCode = 206;
					response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + stream.Length);
				}
				response.ContentType = "application/octet-stream";
				response.ContentLength64 = end - start + 1;
				if (request.HttpMethod == "HEAD")
					return;
				stream.Position = start;
				byte[] buffer = new byte[81920];
				for (long left = end - start + 1; left > 0; )
				{
					int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
					response.OutputStream.Write(buffer, 0, read);
					left -= read;
				}
			}
		}

		static string ReadBody(HttpListenerRequest request)
		{
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				return reader.ReadToEnd();
		}

		static void Write(HttpListenerResponse response, string contentType, string text)
		{
			Write(response, contentType + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
		}

		static void Write(HttpListenerResponse response, string contentType, byte[] data)
		{
			response.ContentType = contentType;
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
		}
	}
}
