/*
 * Converts client-side instantiation data to and from a byte array.
 */
namespace Game.ActorTools
{
	public interface IActorInstantiateClientData
	{
		byte[] SerializeClientData();

		void DeserializeClientData(byte[] data);
	}
}
