// Stand-in for the game's web servers (none can be had here): a tiny HTTP server on 127.0.0.1.
// The handler gets each request's path and query and gives the status and body, or null to
// leave the request unanswered until the server stops. Dispose stops it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed class LocalServer : IDisposable {
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	readonly CancellationTokenSource stop = new CancellationTokenSource();
	readonly Func<string, (int status, byte[] body)?> handler;
	readonly List<string> requests = new List<string>();

	public LocalServer(Func<string, (int status, byte[] body)?> handler) {
		this.handler = handler;
		listener.Start();
		Task.Run(Accept);
	}

	public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; } }

	// The path and query of every request received so far.
	public string[] Requests { get { lock (requests) return requests.ToArray(); } }

	public static (int, byte[])? Ok(string text) { return (200, Encoding.UTF8.GetBytes(text)); }

	async Task Accept() {
		while (!stop.IsCancellationRequested) {
			TcpClient client;
			try { client = await listener.AcceptTcpClientAsync(stop.Token); } catch { return; }
			_ = Task.Run(() => Serve(client));
		}
	}

	void Serve(TcpClient client) {
		using (client) {
			try {
				NetworkStream stream = client.GetStream();
				stream.ReadTimeout = 5000;
				// A GET has no body: read the request line and headers up to the blank line (8 KB at most).
				var head = new StringBuilder();
				while (head.Length < 8192 && !head.ToString().EndsWith("\r\n\r\n")) {
					int b = stream.ReadByte();
					if (b < 0) return;
					head.Append((char)b);
				}
				string target = head.ToString().Split(' ')[1];
				lock (requests) requests.Add(target);
				var reply = handler(target);
				if (reply == null) {
					stop.Token.WaitHandle.WaitOne();
					return;
				}
				byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + reply.Value.status + " Reply\r\nContent-Length: " +
					reply.Value.body.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(header, 0, header.Length);
				stream.Write(reply.Value.body, 0, reply.Value.body.Length);
			}
			catch (Exception) {
				// A client that went away or a request cut short: nothing to answer.
			}
		}
	}

	public void Dispose() {
		stop.Cancel();
		listener.Stop();
	}
}
