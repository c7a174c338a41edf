/*
 * Writes formatted log strings to a file: single entries are appended with a line break, and
 * batches are appended line by line.
 */
using System.Collections.Generic;
using System.IO;
using ZENRIVAN.Logs.Infrastructure;

namespace ZENRIVAN.Logs.DefaultImplementations
{
	/// <summary>Appends the entries, one a line, to a file in the logs folder.</summary>
	public class TextFileTarget : LogTarget<string>
	{
		private readonly string _path;

		public TextFileTarget(string logsFolder, string fileName) : base(new StringFormatter())
		{
			// CreateDirectory does nothing if the folder exists and creates any missing parents,
			// so the first append finds its folder.
			Directory.CreateDirectory(logsFolder);
			_path = Path.Combine(logsFolder, fileName);
		}

		protected override void Flush(string formatedLog)
		{
			File.AppendAllText(_path, formatedLog + System.Environment.NewLine);
		}

		protected override void Flush(List<string> formatedLogs)
		{
			File.AppendAllLines(_path, formatedLogs);
		}

		/// <summary>
		/// Nothing to release, since every append opens and closes the file itself.
		/// </summary>
		public override void Dispose()
		{
		}
	}
}
