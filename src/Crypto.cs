/*
 * Encrypts strings with a 128-bit Rijndael cipher in CBC mode and returns them as Base64. Decode
 * turns Base64 text back into bytes that DecryptRJ256 can turn back into text. Key and IV are
 * passed in as strings and converted to UTF-8 bytes, so both directions must get identical
 * strings. The static KEY and IV fields are public strings that callers can pass as those
 * arguments.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

public class Crypto : MonoBehaviour
{
	public static string KEY = "KEY_PLACEHOLDER_";
	public static string IV  = "IV_PLACEHOLDER__";

	/// <summary>
	/// Turns Base64 text into the raw cipher bytes that DecryptRJ256 takes; input that is not valid
	/// Base64 makes Convert throw FormatException.
	/// </summary>
	public byte[] Decode(string str)
	{
		byte[] bHex = Convert.FromBase64String(str);
		return bHex;
	}
	
	public static string DecryptRJ256(byte[] cypher, string KeyString, string IVString)
	{    
		UTF8Encoding encoding = new UTF8Encoding();	
		byte[] Key = encoding.GetBytes(KeyString);
		byte[] IV = encoding.GetBytes(IVString);
		string plain = string.Empty;
		RijndaelManaged rijndaelCipher = new RijndaelManaged();
		rijndaelCipher.Padding = PaddingMode.ISO10126;
		rijndaelCipher.Mode = CipherMode.CBC;
		rijndaelCipher.KeySize = 128;
		rijndaelCipher.BlockSize = 128;
		// Key and IV are assigned outside the try. A key whose UTF-8 form is not 16, 24 or 32
		// bytes, or an IV that is not 16 bytes, throws CryptographicException straight to the
		// caller.
		rijndaelCipher.Key = Key;
		rijndaelCipher.IV = IV;

		// This replaces the ISO10126 setting above, so decryption expects PKCS7 padding, which
		// matches the RijndaelManaged default that EncryptString leaves in place.
		rijndaelCipher.Padding = PaddingMode.PKCS7;
		
		try
		{
			MemoryStream cypherMemory = new MemoryStream(cypher);
			using (CryptoStream cryptoStream = new CryptoStream(cypherMemory, rijndaelCipher.CreateDecryptor(Key, IV), CryptoStreamMode.Read)) 
			{
				using (StreamReader reader = new StreamReader(cryptoStream)) 
				{
					// Only the first line of the decrypted text is returned, so anything after a
					// newline is dropped, and empty plaintext yields null.
					plain = reader.ReadLine();
				}
				cryptoStream.Close();
			}
		}
		finally
		{
			rijndaelCipher.Clear();
		}
		
		return plain;
	}

	public static string EncryptString(string message, string KeyString, string IVString)
	{
		byte[] Key = System.Text.Encoding.UTF8.GetBytes(KeyString);
		byte[] IV = System.Text.Encoding.UTF8.GetBytes(IVString);
		string str = null;
		
		// Create an Rijndael object
		// with the specified key and IV.
		using (RijndaelManaged rijAlg = new RijndaelManaged())
		{
			rijAlg.KeySize = 128;
			rijAlg.BlockSize = 128;
			rijAlg.Key = Key;
			rijAlg.IV = IV;
			// Padding is left at the RijndaelManaged default, PKCS7.
			rijAlg.Mode = CipherMode.CBC;
			
			// Create the streams used for encryption.
			try
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{	
					using (CryptoStream csEncrypt = new CryptoStream(memoryStream, rijAlg.CreateEncryptor(Key, IV), CryptoStreamMode.Write)) 
					{
						using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
						{
							//Write all data to the stream.
							swEncrypt.Write(message);
							swEncrypt.Close();
						}
						// Closing the writer and then the crypto stream flushes the final padded
						// block into memoryStream, which must happen before the bytes are read.
						csEncrypt.Close();
					}
					
					// ToArray still works after the MemoryStream has been closed by the streams
					// wrapping it.
					byte[] encrypted = memoryStream.ToArray();					
					str = Convert.ToBase64String(encrypted);
					
					memoryStream.Close();
				}
			}
			catch(System.Security.Cryptography.CryptographicException e)
			{
				Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
				return null;
			}
			catch(UnauthorizedAccessException e)
			{
				Console.WriteLine("A file error occurred: {0}", e.Message);
				return null;
			}
			catch(Exception e)
			{
				// This handler only logs, so the method returns str, which is still null unless
				// the Base64 result had already been produced.
				Console.WriteLine("An error occurred: {0}", e.Message);
			}
			finally
			{
				rijAlg.Clear();
			}
		}
		
		return str;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
