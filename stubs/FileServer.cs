// Stand-in for the game's file server (not rebuilt): an HttpListener on 127.0.0.1, a free port.
// /index/getunity5bundle?platform=..&dir=D&name=N answers with the folder ROOT/D/N/ zipped, 404
// where there is none.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GameFileServer
{
	public class FileServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly string root;
		/// <summary>http://127.0.0.1:PORT, the value for SniperArena.FILESERVERADRESS.</summary>
		public readonly string Address;
		/// <summary>Each bundle asked for, as "dir/name", in order.</summary>
		public readonly List<string> requested = new List<string>();

		public FileServer(string root)
		{
			this.root = root;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Address = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(Address + "/");
			listener.Start();
			Task.Run(Serve);
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				string dir = context.Request.QueryString["dir"], name = context.Request.QueryString["name"];
				lock (requested) requested.Add(dir + "/" + name);
				string folder = dir == null || name == null ? null : Path.Combine(root, dir, name);
				if (context.Request.Url.AbsolutePath != "/index/getunity5bundle" || folder == null || dir.Contains("..") || name.Contains("..") || !Directory.Exists(folder))
					context.Response.StatusCode = 404;
				else
				{
					MemoryStream zip = new MemoryStream();
					using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
						foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
							archive.CreateEntryFromFile(file, Path.GetFileName(file));
					byte[] body = zip.ToArray();
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				context.Response.Close();
			}
		}

		public void Dispose() { listener.Close(); }
	}
}
