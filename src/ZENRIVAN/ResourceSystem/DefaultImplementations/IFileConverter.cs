namespace ZENRIVAN.ResourceSystem.DefaultImplementations
{
	/// <summary>Turns a cached file into its stored form and back, in place.</summary>
	public interface IFileConverter
	{
		void ConvertFile(string filePath);

		void RestoreFile(string filePath);
	}
}
