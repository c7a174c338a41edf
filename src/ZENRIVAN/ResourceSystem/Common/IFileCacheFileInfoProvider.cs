namespace ZENRIVAN.ResourceSystem.Common
{
	/// <summary>Tells where in the file cache a loadable content is kept.</summary>
	public interface IFileCacheFileInfoProvider
	{
		FileInfo GetFileInfo(LoadableContent content);
	}
}
