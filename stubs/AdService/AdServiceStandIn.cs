// Stand-in for the AdNet ad service (AdNetAds' servicePath): a plain HTTP server on 127.0.0.1 that serves one
// ad's XML (method=getad), its image (/ad.png, a blank 1x1 PNG) and a click page (/click), and records the
// adids of method=log calls in Logged.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class AdServiceStandIn
{
	static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGP4DwQACfsD/fteaysAAAAASUVORK5CYII=");

	public readonly List<string> Logged = new List<string>();	// lock it while reading during a run
	HttpListener listener;
	string baseUrl;

	// Starts listening on a free port; returns the base url "http://127.0.0.1:PORT/".
	public string Start()
	{
		for (int attempt = 0; ; attempt++)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			baseUrl = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(baseUrl);
			try { listener.Start(); break; }
			catch (HttpListenerException) { listener.Close(); if (attempt == 4) throw; }
		}
		new Thread(Serve) { IsBackground = true }.Start();
		return baseUrl;
	}

	public void Stop()
	{
		if (listener == null) return;
		listener.Stop();
		listener.Close();
		listener = null;
	}

	void Serve()
	{
		HttpListener own = listener;
		while (own.IsListening)
		{
			HttpListenerContext context;
			try { context = own.GetContext(); }
			catch (Exception) { return; }
			try { Answer(context); }
			catch (Exception) {}
		}
	}

	void Answer(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath;
		string method = context.Request.QueryString["method"];
		byte[] body;
		string type = "text/plain";
		if (path == "/ad.png")
		{
			body = BlankPng;
			type = "image/png";
		}
		else if (path == "/click")
			body = Encoding.UTF8.GetBytes("<html><body>ad</body></html>");
		else if (method == "getad")
		{
			body = Encoding.UTF8.GetBytes("<ad><adid>1</adid><url>" + baseUrl + "click</url><asset>" + baseUrl + "ad.png</asset></ad>");
			type = "text/xml";
		}
		else if (method == "log")
		{
			lock (Logged) Logged.Add(context.Request.QueryString["adid"]);
			body = Encoding.UTF8.GetBytes("ok");
		}
		else
		{
			context.Response.StatusCode = 404;
			body = Encoding.UTF8.GetBytes("not found");
		}
		context.Response.ContentType = type;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}
}
