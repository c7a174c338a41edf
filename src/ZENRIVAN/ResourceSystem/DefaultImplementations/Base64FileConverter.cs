/*
 * Converts a file in place to Base64 text and back. Each direction writes the result to a sibling
 * temporary file (".enc" or ".dec") and then replaces the original with it. Data streams through a
 * CryptoStream in 80 KB chunks, so the whole file is never held in memory.
 */
using System.IO;
using System.Security.Cryptography;
namespace ZENRIVAN.ResourceSystem.DefaultImplementations
{
	public class Base64FileConverter : IFileConverter
	{
		public Base64FileConverter()
		{
		}
		public void ConvertFile(string filePath)
		{
			string tempFilePath = filePath + ".enc";
			using (FileStream fileStream = File.Open(tempFilePath, FileMode.Create))
			{
				using (CryptoStream cryptoStream = new CryptoStream(fileStream, new ToBase64Transform(), CryptoStreamMode.Write))
				{
					using (FileStream sourceFileStream = File.Open(filePath, FileMode.Open))
					{
						Base64FileConverter.CopyStream(sourceFileStream, cryptoStream, 81920);
					}
				}
			}
			// By this point the using blocks have closed all streams, which makes the CryptoStream
			// write its final block. File.Move fails if the target exists, so the original is
			// deleted before the temporary file takes its name.
			File.Delete(filePath);
			File.Move(tempFilePath, filePath);
		}
		public void RestoreFile(string filePath)
		{
			string tempFilePath = filePath + ".dec";
			using (FileStream fileStream = File.Open(filePath, FileMode.Open))
			{
				using (CryptoStream cryptoStream = new CryptoStream(fileStream, new FromBase64Transform(), CryptoStreamMode.Read))
				{
					using (FileStream tempFileStream = File.Open(tempFilePath, FileMode.Create))
					{
						Base64FileConverter.CopyStream(cryptoStream, tempFileStream, 81920);
					}
				}
			}
			File.Delete(filePath);
			File.Move(tempFilePath, filePath);
		}
		/// <summary>
		/// Copies until Read returns 0. Each write uses only the count actually read, so a short
		/// last chunk is not padded.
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
