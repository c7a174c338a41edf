/*
 * Base contract for resources, identified by a string id.
 */
namespace Game.Resource
{
	public interface IResource
	{
		string id { get; }
	}
}
