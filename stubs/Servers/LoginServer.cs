// Stand-in for the login server that unlocks episode two: a licence server, so it always refuses.
// It reads the message as the server would (AES with the shared secret; IV, then ciphertext, each
// base64) and answers "email;number;2", the failure code, base64-encoded.
using System;
using System.Security.Cryptography;
using System.Text;

public sealed class LoginServer : IDisposable {
	readonly LocalServer server;

	// With answer false the server takes the request and never answers (a server too slow to reply).
	public LoginServer(string sharedSecret, bool answer = true) {
		server = new LocalServer(target => {
			LastMessage = Decrypt(target, sharedSecret);
			if (!answer) return null;
			string[] fields = LastMessage.Split(';');
			return LocalServer.Ok(Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(fields[0] + ";" + fields[1] + ";2"))));
		});
	}

	public string Url { get { return server.Url; } }
	public string[] Requests { get { return server.Requests; } }
	// The last message received, decrypted: email;number;password;deviceModel;deviceId.
	public string LastMessage { get; private set; }

	static string Decrypt(string target, string sharedSecret) {
		int start = target.IndexOf("m=") + 2, end = target.IndexOf("&bundle=");
		string message = Uri.UnescapeDataString(target.Substring(start, (end < 0 ? target.Length : end) - start));
		byte[] key = new byte[32], secret = Encoding.UTF8.GetBytes(sharedSecret);
		Array.Copy(secret, key, Math.Min(32, secret.Length));
		using (Aes aes = Aes.Create()) {
			aes.Key = key;
			byte[] iv = Convert.FromBase64String(message.Substring(0, 24));
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(message.Substring(24)), iv));
		}
	}

	public void Dispose() { server.Dispose(); }
}
