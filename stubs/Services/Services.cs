// Replacement of the three outside services that Web calls: the video search API, the video-link service and the
// thumbnail host. One HTTP server on loopback does their work on the catalogue it ships (catalogue.tsv).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public static class Services
{
	public static void Main(string[] args)
	{
		Start("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "5080") + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	public static HttpListener Start(string prefix, string catalogue = "catalogue.tsv")
	{
		var videos = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, catalogue)).Skip(1).Select(l => l.Split('\t')).ToList();
		var blank = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "blank.png"));
		var listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Task.Run(() =>
		{
			while (listener.IsListening)
			{
				var context = listener.GetContext();
				var query = context.Request.QueryString;
				var path = context.Request.Url.AbsolutePath;
				byte[] body = null;
				if (path == "/youtube/v3/search")
				{
					// Every word of q must appear in the title or channel, and the key and part
					// parameters are ignored; the YouTube Data API needs an API key and ranks its
					// results by relevance.
					var words = query["q"].Split(new[] { '_', ' ' }, StringSplitOptions.RemoveEmptyEntries);
					var items = videos.Where(v => words.All(w => (v[1] + " " + v[2]).Contains(w, StringComparison.OrdinalIgnoreCase)))
						.Take(int.Parse(query["maxResults"] ?? "5"))
						.Select(v => new { id = new { videoId = v[0] }, snippet = new { title = v[1], channelTitle = v[2], publishedAt = v[3] } });
					body = JsonSerializer.SerializeToUtf8Bytes(new { items });
				}
				else if (path == "/projects/apis/video_url_to_mp4.php")
					body = videos.Where(v => v[0] == query["url"]?.Split("v=").Last()).Select(v => Encoding.UTF8.GetBytes(v[4])).FirstOrDefault();
				else if (path.StartsWith("/vi/") && path.EndsWith("/hqdefault.jpg") && videos.Any(v => v[0] == path.Split('/')[2]))
					body = blank;
				context.Response.StatusCode = body == null ? 404 : 200;
				context.Response.OutputStream.Write(body ?? Encoding.UTF8.GetBytes("not found"));
				context.Response.Close();
			}
		});
		return listener;
	}
}
