using ZENRIVAN.ResourceSystem.Common;

namespace ZENRIVAN.ResourceSystem.ResourceProviders.ManifestResourceProvider.Infrastructure
{
	/// <summary>The manifest of the resource system's bundles: one file, versioned by its hash code.</summary>
	public class ResourceSystemManifestContent : LoadableContent
	{
		public const string ContentKey = "resourceSystemManifest";

		public ResourceSystemManifestContent(string downloadUrl, string hashCode) : base(downloadUrl, hashCode)
		{
		}

		public override string GetKey()
		{
			return ContentKey;
		}
	}
}
