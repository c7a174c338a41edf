namespace ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider.Infrastructure
{
	/// <summary>Makes the object of a resource type from the bytes of its loaded file.</summary>
	public interface IResourceCreator
	{
		object Create(byte[] data);
	}
}
