// Stand-in for the news feed: an XML feed with one item, its text and its link.
using System;
using System.Security;

public sealed class NewsServer : IDisposable {
	readonly LocalServer server;

	public NewsServer(string text, string link) {
		server = new LocalServer(target => LocalServer.Ok("<news> <item> <text> " + SecurityElement.Escape(text) + " </text> <link>" +
			SecurityElement.Escape(link) + "</link> </item> </news>"));
	}

	public string Url { get { return server.Url; } }
	public void Dispose() { server.Dispose(); }
}
