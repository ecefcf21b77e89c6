// Serves a few pages of the platform's site on 127.0.0.1 (HttpListener), for the sitemap task; the tests use it too.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Example
{
	public static class Site
	{
		public static HttpListener Serve(Dictionary<string, string> pages, out string root)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(root + "/");
			listener.Start();
			// Stopping the listener makes GetContext throw; the catch swallows that and the loop
			// ends once IsListening is false.
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					try
					{
						HttpListenerContext context = listener.GetContext();
						// Only the path is matched, so query strings are ignored; an unknown path
						// answers 404 with an empty body.
						pages.TryGetValue(context.Request.Url.AbsolutePath, out string page);
						byte[] body = Encoding.UTF8.GetBytes(page ?? "");
						context.Response.StatusCode = page == null ? 404 : 200;
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
					catch (Exception) { }
				}
			}) { IsBackground = true }.Start();
			return listener;
		}
	}
}
