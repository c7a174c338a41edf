/*
 * Builds a cache FileInfo from a content object's key, hash code and MD5. The folder name is the
 * lowercased type name with "data", "info", "model" and "container" removed wherever they occur,
 * followed by "s". For example, "TextureData" gives the folder "textures", joined with the key;
 * "ModelInfo" loses both words and gives just "s".
 */
using ZENRIVAN.ResourceSystem.Common;
using System;
using System.IO;
using FileInfo = ZENRIVAN.ResourceSystem.Common.FileInfo;
namespace ZENRIVAN.ResourceSystem.DefaultImplementations
{
	public class FileCacheFileInfoProvider : IFileCacheFileInfoProvider
	{
		private static readonly string[] ServiceWords = new string[]
		{
			"data",
			"info",
			"model",
			"container"
		};
		public FileInfo GetFileInfo(LoadableContent content)
		{
			string folderName = content.GetType().Name.ToLower();
			string[] serviceWords = FileCacheFileInfoProvider.ServiceWords;
			for (int i = serviceWords.Length, j = 0; j < i; j++)
			{
				string serviceWord = serviceWords[j];
				folderName = folderName.Replace(serviceWord, string.Empty);
			}
			folderName += "s";
			string path = Path.Combine(folderName, content.GetKey());
			return new FileInfo(path, content.HashCode, content.MD5);
		}
	}
}
