using System.IO;
using System.Security.Cryptography;
namespace ZENRIVAN.ResourceSystem.DefaultImplementations
{
	public class Base64FileConverter : IFileConverter
	{
		public Base64FileConverter()
		{
		}
		/// <summary>
		/// Encodes the file in place through a temporary ".enc" file, then replaces the original;
		/// if encoding throws, the original is left untouched.
		/// </summary>
		public void ConvertFile(string filePath)
		{
			string text = filePath + ".enc";
			using (FileStream fileStream = File.Open(text, FileMode.Create))
			{
				using (CryptoStream cryptoStream = new CryptoStream(fileStream, new ToBase64Transform(), CryptoStreamMode.Write))
				{
					using (FileStream fileStream2 = File.Open(filePath, FileMode.Open))
					{
						Base64FileConverter.CopyStream(fileStream2, cryptoStream, 81920);
					}
				}
			}
			// File.Move fails if the target exists, so the original must be deleted first.
			File.Delete(filePath);
			File.Move(text, filePath);
		}
		/// <summary>
		/// Decodes in place through a temporary ".dec" file; input that is not valid base64 throws
		/// before the original is replaced.
		/// </summary>
		public void RestoreFile(string filePath)
		{
			string text = filePath + ".dec";
			using (FileStream fileStream = File.Open(filePath, FileMode.Open))
			{
				using (CryptoStream cryptoStream = new CryptoStream(fileStream, new FromBase64Transform(), CryptoStreamMode.Read))
				{
					using (FileStream fileStream2 = File.Open(text, FileMode.Create))
					{
						Base64FileConverter.CopyStream(cryptoStream, fileStream2, 81920);
					}
				}
			}
			File.Delete(filePath);
			File.Move(text, filePath);
		}
		/// <summary>
		/// Copies until Read returns 0, so partial reads are handled.
		/// </summary>
		private static void CopyStream(Stream source, Stream destination, int bufferSize = 81920)
		{
			byte[] buffer = new byte[bufferSize];
			int count;
			while ((count = source.Read(buffer, 0, buffer.Length)) != 0)
			{
				destination.Write(buffer, 0, count);
			}
		}
	}
}
