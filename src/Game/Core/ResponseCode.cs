namespace Game.Core
{
	/// <summary>
	/// Return codes of hangar operations that HangarClient tells apart: success, and the code it
	/// reports itself when a request gets no answer in time.
	/// </summary>
	public enum ResponseCode : short
	{
		SUCCESS = 0,
		TIME_OUT = 408
	}
}
