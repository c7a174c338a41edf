/*
 * Streams a file through the platform MD5 hasher, disposing the hasher and the stream afterwards,
 * and spells the digest in hex.
 */
using System.IO;
using System.Text;

namespace ZENRIVAN.Common.Utils
{
	public static class MD5
	{
		/// <summary>The MD5 hash of a file's bytes, as lowercase hex.</summary>
		public static string CalculateFileMD5(string filePath)
		{
			using (var md5 = System.Security.Cryptography.MD5.Create())
			using (FileStream stream = File.OpenRead(filePath))
			{
				byte[] hash = md5.ComputeHash(stream);
				var hex = new StringBuilder(hash.Length * 2);
				// "x2" pads each byte to two digits, so 0x0A gives "0a", and the 16-byte digest
				// gives 32 characters.
				foreach (byte b in hash)
					hex.Append(b.ToString("x2"));
				return hex.ToString();
			}
		}
	}
}
