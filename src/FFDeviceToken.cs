/*
 * Wraps a device token given either as text or as raw bytes, and keeps a hex string form in both
 * cases.
 */
using UnityEngine;

public class FFDeviceToken 
{
	private string m_tokenString = null;
	private byte[] m_tokenBytes = null;

	public FFDeviceToken(string token)
	{
		m_tokenString = token;
	}

	/// <summary>
	/// Hex-encodes the bytes in lowercase with no separators, so {0xAB, 0x01} becomes "ab01". The
	/// string constructor leaves TokenBytes null.
	/// </summary>
	public FFDeviceToken(byte[] token)
	{
		m_tokenBytes	= token;
		m_tokenString	= System.BitConverter.ToString(token).Replace("-", string.Empty).ToLower();
	}

	public string TokenString
	{
		get
		{
			return	m_tokenString;
		}
	}

	public byte[] TokenBytes
	{
		get
		{
			return	m_tokenBytes;
		}
	}
}
