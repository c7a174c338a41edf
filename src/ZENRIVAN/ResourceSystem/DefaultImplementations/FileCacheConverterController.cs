/*
 * Binds file converters to path prefixes and applies the one whose prefix matches a file's logical
 * path, comparing case-insensitively and trying the longest prefix first. ConvertFile and
 * RestoreFile run a converter directly on the file. StartRestoreFile returns an operation that
 * decodes a file in place and, when disposed, puts the encoded bytes back from a backup copy. A
 * path with no bound prefix is left untouched, and these calls return false for it.
 */
using ZENRIVAN.Common.Collections;
using ZENRIVAN.ResourceSystem.Common;
using System;
using System.Collections.Generic;
using System.IO;
using FileInfo = ZENRIVAN.ResourceSystem.Common.FileInfo;
namespace ZENRIVAN.ResourceSystem.DefaultImplementations
{
	public class FileCacheConverterController
	{
		/// <summary>
		/// Keeps a file decoded only for the lifetime of the operation. Dispose it, directly or
		/// through using, once the decoded bytes have been read.
		/// </summary>
		public class RestoreFileOperation : IDisposable
		{
			private readonly string _filePath;
			private readonly string _backupFilePath;
			public bool Success
			{
				get;
				private set;
			}
			public RestoreFileOperation(FileCacheConverterController controller, FileInfo fileInfo, string filePath)
			{
				IFileConverter fileConverter;
				// Without a converter nothing on disk is touched. Success stays false, and Dispose
				// does nothing because no backup path is set.
				if (!controller.TryGetConverterForFile(fileInfo, out fileConverter))
				{
					return;
				}
				this._filePath = filePath;
				this._backupFilePath = filePath + ".orig";
				try
				{
					// The backup is made before decoding, so if RestoreFile fails partway, Dispose
					// still copies the untouched encoded file back.
					File.Copy(filePath, this._backupFilePath, true);
					fileConverter.RestoreFile(this._filePath);
					this.Success = true;
				}
				catch (Exception ex)
				{
					UnityEngine.Debug.LogError(string.Format("Can't restore file '{0}' with '{1}': {2}", fileInfo.Path, fileConverter.GetType().Name, ex));
				}
			}
			public void Dispose()
			{
				// Copying the backup over the file and then deleting it returns the file to its
				// converted form. A second Dispose finds no backup and does nothing.
				if (!string.IsNullOrEmpty(this._backupFilePath) && File.Exists(this._backupFilePath))
				{
					File.Copy(this._backupFilePath, this._filePath, true);
					File.Delete(this._backupFilePath);
				}
			}
		}
		private readonly Dictionary<string, IFileConverter> _converterBindings;
		/// <summary>
		/// Holds each bound prefix once. SortPathPatterns keeps the list in descending length order
		/// whenever it is modified.
		/// </summary>
		private readonly ObservableList<string> _sortedPathPatterns;
		public FileCacheConverterController()
		{
			this._converterBindings = new Dictionary<string, IFileConverter>();
			this._sortedPathPatterns = new ObservableList<string>();
			this._sortedPathPatterns.ListModified += new Action(this.SortPathPatterns);
		}
		public void SetConvertor(string contentTypeFolder, IFileConverter fileConverter)
		{
			if (string.IsNullOrEmpty(contentTypeFolder))
			{
				throw new ArgumentNullException("contentTypeFolder");
			}
			if (fileConverter == null)
			{
				throw new ArgumentNullException("fileConverter");
			}
			// Keys are lowercased here, and paths are lowercased in TryGetConverterForFile, so
			// "UI" and "ui" are one binding. Setting a prefix again replaces its converter without
			// adding a second pattern.
			contentTypeFolder = contentTypeFolder.ToLower();
			this._converterBindings[contentTypeFolder] = fileConverter;
			if (!this._sortedPathPatterns.Contains(contentTypeFolder))
			{
				this._sortedPathPatterns.Add(contentTypeFolder);
			}
		}
		public IFileConverter GetConverter(string contentTypeFolder)
		{
			if (string.IsNullOrEmpty(contentTypeFolder))
			{
				throw new ArgumentNullException("contentTypeFolder");
			}
			contentTypeFolder = contentTypeFolder.ToLower();
			IFileConverter result;
			this._converterBindings.TryGetValue(contentTypeFolder, out result);
			return result;
		}
		public bool ContainsConverter(string contentTypeFolder)
		{
			if (string.IsNullOrEmpty(contentTypeFolder))
			{
				throw new ArgumentNullException("contentTypeFolder");
			}
			contentTypeFolder = contentTypeFolder.ToLower();
			return this._converterBindings.ContainsKey(contentTypeFolder);
		}
		public bool ConvertFile(FileInfo fileInfo, string filePath)
		{
			if (fileInfo == null)
			{
				throw new ArgumentNullException("fileInfo");
			}
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("filePath");
			}
			IFileConverter fileConverter;
			if (!this.TryGetConverterForFile(fileInfo, out fileConverter))
			{
				return false;
			}
			fileConverter.ConvertFile(filePath);
			return true;
		}
		public bool RestoreFile(FileInfo fileInfo, string filePath)
		{
			if (fileInfo == null)
			{
				throw new ArgumentNullException("fileInfo");
			}
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("filePath");
			}
			IFileConverter fileConverter;
			if (!this.TryGetConverterForFile(fileInfo, out fileConverter))
			{
				return false;
			}
			fileConverter.RestoreFile(filePath);
			return true;
		}
		public FileCacheConverterController.RestoreFileOperation StartRestoreFile(FileInfo fileInfo, string filePath)
		{
			return new FileCacheConverterController.RestoreFileOperation(this, fileInfo, filePath);
		}
		private bool TryGetConverterForFile(FileInfo fileInfo, out IFileConverter fieConverter)
		{
			fieConverter = null;
			string path = fileInfo.Path.ToLower();
			// Patterns are sorted by descending length, so the longest matching prefix wins: with
			// "ui" and "ui/icons", "ui/icons/x" uses the "ui/icons" converter.
			foreach (string pathPattern in this._sortedPathPatterns)
			{
				// This is a plain prefix test, so pattern "ui" also matches "uitextures/a".
				if (path.StartsWith(pathPattern))
				{
					fieConverter = this._converterBindings[pathPattern];
					return true;
				}
			}
			return false;
		}
		private void SortPathPatterns()
		{
			// ListModified is switched off during the sort so that, if the reordering raises it,
			// this method is not re-entered.
			this._sortedPathPatterns.ListModifiedEventEnabled = false;
			this._sortedPathPatterns.Sort((string val1, string val2) => val2.Length.CompareTo(val1.Length));
			this._sortedPathPatterns.ListModifiedEventEnabled = true;
		}
	}
}
