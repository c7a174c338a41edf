/*
 * Converts instantiation data to and from a byte array.
 */
namespace Game.ActorTools
{
	public interface IActorInstantiateData
	{
		byte[] Serialize();

		void Deserialize(byte[] data);
	}
}
