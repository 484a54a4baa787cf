using UnityEngine;
using System;

using System.IO;
using System.Security;
using System.Security.Cryptography;

/// <summary>
/// Encryption used to encode / decode high scores
/// </summary>
public class EncryptionRijndael{
	
	// the blocksize that we use for encryption
	private static readonly int blockSize = 128;
	
	// the amount of bytes used for our iv. This is blockSize / 8;
	private static readonly int ivByteSize = 16;

	// Encrypt a given message using a constant encryption key
	public static string Encrypt(string message){
		string message_encrypted = null;
        // Create an Rijndael object
        // with the specified key and IV.
		using (RijndaelManaged rijAlg = new RijndaelManaged())
		{
			// The key is the base64 decoding of Game.TOMATO, so it must decode to 16, 24 or 32
			// bytes, or this step throws and the method returns null.
			try{
				rijAlg.Mode = CipherMode.CBC;
				rijAlg.BlockSize = blockSize;
				rijAlg.Key = Convert.FromBase64String(Game.TOMATO);
				// A new random IV is made for every message.
				rijAlg.GenerateIV();
				
				MemoryStream msEncrypt = new MemoryStream();
				using(CryptoStream csEncrypt = new CryptoStream(msEncrypt, rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV), CryptoStreamMode.Write)){
					using(StreamWriter swEncrypt = new StreamWriter(csEncrypt)){
						swEncrypt.Write(message);
						// Closing flushes the final CBC block; ToArray afterwards still returns
						// the bytes.
						swEncrypt.Close();
					}
					csEncrypt.Close();
				}
				msEncrypt.Close();
				
				// store iv and encrypted data into a bytestream
				byte[] encrypted = msEncrypt.ToArray();
				message_encrypted = Encryption.Base64UrlEncode(rijAlg.IV) + Encryption.Base64UrlEncode(encrypted);
				return message_encrypted;
			}
			catch(CryptographicException exception){
				// Failures return null to the caller instead of throwing.
				Console.WriteLine("A Cryptographic error occurred: {0}", exception.Message);
				return null;
			}
			catch(UnauthorizedAccessException exception){
				Console.WriteLine("A file error occurred: {0}", exception.Message);
				return null;
			}
			catch(Exception exception){
				Console.WriteLine("An error occurred: {0}", exception.Message);
				return message_encrypted;
			}
			finally{
				rijAlg.Clear();
			}
		}
	}
	
	// Decrypt a message using a constant encryption key
	public static string Decrypt(string message){
		string message_decrypted = null;
        // Create an Rijndael object
        // with the specified key and IV.
		using (RijndaelManaged rijAlg = new RijndaelManaged())
			{
			try{
				rijAlg.Mode = CipherMode.CBC;
				rijAlg.BlockSize = blockSize;
				rijAlg.Key = Convert.FromBase64String(Game.TOMATO);
				byte[] data = Encryption.Base64UrlDecode(message);
				
				byte[] iv = new byte[ivByteSize];
				// As in the AES path, the first 16 bytes are the IV and the last 2 bytes are left
				// out of the ciphertext.
				Array.Copy(data, 0, iv, 0, ivByteSize);
				rijAlg.IV = iv;
				
				byte[] cipherText = new byte[data.Length - ivByteSize - 2];
				Array.Copy( Encryption.Base64UrlDecode(message), ivByteSize, cipherText, 0, cipherText.Length);
				
				using(MemoryStream msDecrypt = new MemoryStream(cipherText)){
					using(CryptoStream csDecrypt = new CryptoStream(msDecrypt, rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV), CryptoStreamMode.Read)) {
						using(StreamReader srDecrypt = new StreamReader(csDecrypt)){
							// Only the first line of the plaintext is returned, so scores must not
							// contain line breaks.
							message_decrypted = srDecrypt.ReadLine();
						}
					}
					msDecrypt.Close();
				}
			}
			catch(Exception exception){
				// On any failure this returns null rather than throwing.
				Debug.Log("Error: Unable to decrypt message:\n" + exception.Message);
			}
			finally{
				rijAlg.Clear();
			}
		}
		return message_decrypted;
	}
}
