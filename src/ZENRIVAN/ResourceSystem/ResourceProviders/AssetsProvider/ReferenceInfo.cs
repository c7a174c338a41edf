namespace ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider
{
	/// <summary>A reference of a referrer to the assets it loaded.</summary>
	public class ReferenceInfo
	{
		public ReferenceInfo(IReferrer referrer)
		{
			Referrer = referrer;
		}

		public IReferrer Referrer { get; private set; }
	}
}
