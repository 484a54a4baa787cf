// Stand-in for the promotion server: "?content=id" gives the current ad's id, "content=image" a
// small PNG (300x150) and "content=link" the ad's link; anything else is not found.
using System;

public sealed class AdServer : IDisposable {
	static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAASwAAACWCAIAAADrOSKFAAAAmUlEQVR42u3BAQ0AAADCoPdPbQ8HFAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADwaRAMAAFJ3NLGAAAAAElFTkSuQmCC");
	readonly LocalServer server;

	public AdServer(string id, string link) {
		server = new LocalServer(target => {
			if (target.Contains("content=id")) return LocalServer.Ok(id);
			if (target.Contains("content=image")) return (200, Png);
			if (target.Contains("content=link")) return LocalServer.Ok(link);
			return (404, new byte[0]);
		});
	}

	public string Url { get { return server.Url; } }
	public string[] Requests { get { return server.Requests; } }
	public void Dispose() { server.Dispose(); }
}
