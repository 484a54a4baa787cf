using UnityEngine;
using System;

using System.Text;
using System.IO;
using System.Security;
using System.Security.Cryptography;

/// <summary>
/// AES with a 32-byte key taken from Game.TOMATO; the output is the encoded IV followed by the
/// encoded ciphertext.
/// </summary>
public class EncryptionAES : MonoBehaviour {

	/// <summary>
	/// AES always uses a 16-byte IV, whatever the key size.
	/// </summary>
	private const int IV_BYTE_SIZE = 16;	// 16 bytes, 128 bits
	private static int KEY_SIZE = 32;	// 32 in bytes == 256bits

	public static string Decrypt(string message){
		// Decode the constant key into a byte array
		byte[] key = new byte[KEY_SIZE];
		// Key bytes are the UTF-8 bytes of Game.TOMATO, cut to 32 or padded with zeros; a 20-byte
		// string leaves bytes 20 to 31 at zero. Encrypt must build the key the same way.
		byte[] tempkey = System.Text.Encoding.UTF8.GetBytes(Game.TOMATO);
		for (int i = 0; i < KEY_SIZE; i++) {
			if(i >= tempkey.Length)
				key[i] = 0;
			else
				key[i] = tempkey[i];
		}

		// Decode the base64 string
		byte[] data = Encryption.Base64UrlDecode(message);

		// Retrieve the iv, first 16 bytes
		byte[] iv = new byte[IV_BYTE_SIZE];
		// The first 16 decoded bytes are taken as the IV; input shorter than 16 bytes throws here.
		for(int i = 0; i < IV_BYTE_SIZE; i++)
		{
			iv[i] = data[i];
		}

		// Retrieve the message
		byte[] msg = new byte[data.Length - IV_BYTE_SIZE - 2];
		// The ciphertext is the bytes between the IV and the last 2 bytes; those 2 trailing bytes
		// are dropped.
		for(int i = IV_BYTE_SIZE; i < data.Length - 2; i++)
		{
			msg[i - IV_BYTE_SIZE] = data[i];
		}

		// Encode back to base64 urlencoded string
		string m = Encryption.Base64UrlEncode(msg);

		// Read it back into a string
		byte[] decMessage = Encryption.Base64UrlDecode(m);
		// Throws on a bad key, IV or padding; unlike the Rijndael path, nothing here catches it.
		return DecryptStringFromBytes_Aes(decMessage, key, iv);
	}

	// Encrypt a given message using a constant encryption key
	public static string Encrypt(string message){
		// Decode the constant key into a byte array
		byte[] key = new byte[KEY_SIZE];
		// Must match the key derivation in Decrypt byte for byte.
		byte[] tempkey = System.Text.Encoding.UTF8.GetBytes(Game.TOMATO);
		for (int i = 0; i < KEY_SIZE; i++) {
			if(i >= tempkey.Length)
				key[i] = 0;
			else
				key[i] = tempkey[i];
		}

		// We need to generate/get an IV
		byte[] iv;
		// A fresh random IV is made per call, so the same score encrypts differently each time.
		using(var aesAlg = new AesManaged()){
			aesAlg.GenerateIV();
			iv = aesAlg.IV;
		}

		// Encrypt the given message
		byte[] encMessage = EncryptStringToBytes_Aes(message, key, iv);

		// Encode the iv and message into base64 strings
		string m = Encryption.Base64UrlEncode(iv) + Encryption.Base64UrlEncode(encMessage);
		// The IV and ciphertext are encoded separately and then concatenated, and Decrypt reads
		// them back as one string.
		return m;
	}

	// Encrypts a message into a byte array
	private static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
    {
        // Check arguments.
        if (plainText == null || plainText.Length <= 0)
            throw new ArgumentNullException("plainText");
        // An empty plainText throws ArgumentNullException, so an empty score string cannot be
        // encrypted.
        if (Key == null || Key.Length <= 0)
            throw new ArgumentNullException("Key");
        if (IV == null || IV.Length <= 0)
            throw new ArgumentNullException("Key");

        byte[] encrypted;

        // Create an AesManaged object with the given key and iv
        using (AesManaged aesAlg = new AesManaged())
        {
            aesAlg.Key = Key;
            aesAlg.IV = IV;

            // Create an encryptor to perform the stream transform.
            ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            // Create the streams used for encryption.
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // Disposing the writer closes the CryptoStream, which writes the final padded
                    // block before ToArray.
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }
                    // ToArray still works after the MemoryStream is closed.
                    encrypted = msEncrypt.ToArray();
                }
            }
        }

        // Return the encrypted bytes from the memory stream.
        return encrypted;
    }

	// Decrypts a message from an encrypted byte array
    private static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
    {
        // Check arguments.
        if (cipherText == null || cipherText.Length <= 0)
            throw new ArgumentNullException("cipherText");
        if (Key == null || Key.Length <= 0)
            throw new ArgumentNullException("Key");
        if (IV == null || IV.Length <= 0)
            throw new ArgumentNullException("Key");

        // Declare the string used to hold
        // the decrypted text.
        string plaintext = null;

        // Create an AesManaged object
        // with the specified key and IV.
        using (AesManaged aesAlg = new AesManaged())
        {
            aesAlg.Key = Key;
            aesAlg.IV = IV;
            
            // Create a decrytor to perform the stream transform.
            ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            // Create the streams used for decryption.
            using (MemoryStream msDecrypt = new MemoryStream(cipherText))
            {
                // Decryption errors such as wrong padding surface while reading, not when the
                // stream is created.
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }
        }

        return plaintext;
    }
}
