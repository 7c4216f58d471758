// Stand-in for the game's web servers, the part they share: an HTTP server on 127.0.0.1 at a free port that it
// finds itself, answering one request at a time on its own thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
	public abstract class LoopbackServer
	{
		HttpListener listener;
		Thread thread;
		int port;

		public int Port { get { return port; } }

		public void Start()
		{
			// A port found free can be taken again before the listener binds it, so a few are tried.
			for (int tries = 1; listener == null; tries++)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int free = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				HttpListener l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + free + "/");
				try
				{
					l.Start();
				}
				catch (HttpListenerException)
				{
					l.Close();
					if (tries == 10) throw;
					continue;
				}
				listener = l;
				port = free;
			}
			thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Close();
			thread.Join();
			listener = null;
			thread = null;
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context.Request, context.Response);
					context.Response.Close();
				}
				catch (Exception)
				{
					context.Response.Abort();
				}
			}
		}

		protected abstract void Answer(HttpListenerRequest request, HttpListenerResponse response);

		protected static void Reply(HttpListenerResponse response, int status, string contentType, string body)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}
	}
}
