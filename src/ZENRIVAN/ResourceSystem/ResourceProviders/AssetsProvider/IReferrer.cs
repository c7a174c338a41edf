namespace ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider
{
	/// <summary>Something that holds loaded assets: they stay in memory while it refers to them.</summary>
	public interface IReferrer
	{
	}
}
