using UnityEngine;
using System;

/// <summary>
/// Encryption class used to 'encrypt' our high scores when saving to disk
/// </summary>
public static class Encryption {

	// Encrypt a message into a base64 string
	public static string Encrypt(string message){
		// The mode is read on every call, so switching Game.ENCRYPTION_MODE between saving and
		// loading makes old scores unreadable.
		switch (Game.ENCRYPTION_MODE) {
		case EncryptionMode.AES:
			return EncryptionAES.Encrypt(message);
		case EncryptionMode.Rijndael:
			return EncryptionRijndael.Encrypt(message);
		default:
			// Unknown modes log an error and fall through to return an empty string rather than
			// throwing.
			Debug.LogError("(Encryption) - Error: Unknown Encryption mode: " + Game.ENCRYPTION_MODE.ToString());
			break;
		}
		return string.Empty;
	}

	// Decrypt a message from a base64 string
	public static string Decrypt(string message){
		switch (Game.ENCRYPTION_MODE) {
		case EncryptionMode.AES:
			return EncryptionAES.Decrypt(message);
		case EncryptionMode.Rijndael:
			return EncryptionRijndael.Decrypt(message);
		default:
			Debug.LogError("(Encryption) - Error: Unknown Encryption mode: " + Game.ENCRYPTION_MODE.ToString());
			break;
		}
		return string.Empty;
	}

	// URL encode a base64 string
	public static string Base64UrlEncode(byte[] text){
		// The base64 text is URL-escaped, so '+', '/' and '=' survive in the stored string.
		return WWW.EscapeURL(Base64Encode(text));
	}
	
	// URL decode a base64 string into a normal string
	public static byte[] Base64UrlDecode(string text){
		// Unescaping must happen before base64 decoding, the reverse of Base64UrlEncode.
		return Base64Decode(WWW.UnEscapeURL(text));
	}
	
	// Base64 decode an encoded string
	public static byte[] Base64Decode(string text){
		return Convert.FromBase64String(text);
	}
	
	// Base64 encode a normal string into an encoded one
	public static string Base64Encode(byte[] text){
		return Convert.ToBase64String(text);
	}
}
