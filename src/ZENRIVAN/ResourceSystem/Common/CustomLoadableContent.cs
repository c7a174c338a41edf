namespace ZENRIVAN.ResourceSystem.Common
{
	/// <summary>Loadable content with a key given by its maker.</summary>
	public class CustomLoadableContent : LoadableContent
	{
		private readonly string _key;

		public CustomLoadableContent(string key, string downloadUrl, string hashCode = "") : base(downloadUrl, hashCode)
		{
			_key = key;
		}

		public override string GetKey()
		{
			return _key;
		}
	}
}
