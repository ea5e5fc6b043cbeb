using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The save-data cipher: XTEA (64 rounds) in CBC mode over the UTF-8 text with its length in front,
/// written as Base64. The 128-bit key is the MD5 of the key text. Decrypting with another key gives
/// other text, never an error for well-formed input.
/// </summary>
public class TEA
{
	const uint Delta = 0x9E3779B9;

	public string Encrypt(string data, string key)
	{
		byte[] plain = Encoding.UTF8.GetBytes(data);
		byte[] buf = new byte[(plain.Length + 4 + 7) / 8 * 8];
		put(buf, 0, (uint)plain.Length);
		Array.Copy(plain, 0, buf, 4, plain.Length);
		uint[] k = makeKey(key);
		uint p0 = 0, p1 = 0;
		for (int i = 0; i < buf.Length; i += 8)
		{
			uint v0 = get(buf, i) ^ p0, v1 = get(buf, i + 4) ^ p1;
			uint sum = 0;
			for (int r = 0; r < 32; r++)
			{
				v0 += (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + k[sum & 3]);
				sum += Delta;
				v1 += (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + k[(sum >> 11) & 3]);
			}
			put(buf, i, v0);
			put(buf, i + 4, v1);
			p0 = v0;
			p1 = v1;
		}
		return Convert.ToBase64String(buf);
	}

	public string Decrypt(string data, string key)
	{
		byte[] buf = Convert.FromBase64String(data);
		uint[] k = makeKey(key);
		uint p0 = 0, p1 = 0;
		for (int i = 0; i + 8 <= buf.Length; i += 8)
		{
			uint c0 = get(buf, i), c1 = get(buf, i + 4);
			uint v0 = c0, v1 = c1;
			uint sum = unchecked(Delta * 32);
			for (int r = 0; r < 32; r++)
			{
				v1 -= (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + k[(sum >> 11) & 3]);
				sum -= Delta;
				v0 -= (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + k[sum & 3]);
			}
			put(buf, i, v0 ^ p0);
			put(buf, i + 4, v1 ^ p1);
			p0 = c0;
			p1 = c1;
		}
		if (buf.Length < 4)
			return string.Empty;
		int length = (int)Math.Min(get(buf, 0), (uint)(buf.Length - 4));
		return Encoding.UTF8.GetString(buf, 4, length);
	}

	static uint[] makeKey(string key)
	{
		byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
		return new uint[] { get(hash, 0), get(hash, 4), get(hash, 8), get(hash, 12) };
	}

	static uint get(byte[] b, int i)
	{
		return (uint)(b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24);
	}

	static void put(byte[] b, int i, uint v)
	{
		b[i] = (byte)v;
		b[i + 1] = (byte)(v >> 8);
		b[i + 2] = (byte)(v >> 16);
		b[i + 3] = (byte)(v >> 24);
	}
}
