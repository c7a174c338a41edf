/*
 * Collection contract whose change event carries the change details and the collection itself.
 */
using System;

namespace Game.Common
{
	public interface IObservableCollection<T>
	{
		event Action<CollectionChangeInfo<T>, IObservableCollection<T>> ChangedEvent;
	}
}
