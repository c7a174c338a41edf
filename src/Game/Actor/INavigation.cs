/*
 * Path navigation for an actor: start toward a destination at a speed, stop, and read path
 * measurements.
 */
using System;
using UnityEngine;

namespace Game.Actor
{
	public interface INavigation : IActorRelated 
	{
		bool isNavigating { get; }

		bool NavigateTo(Vector3 destination, float speed);

		void StopNavigation();
		
		float navSegmentLength { get; }

		float navPathLength { get; }

		Vector3 navDestination { get; }

		/// <summary>
		/// Handlers receive a bool and the INavigation that raised the event.
		/// </summary>
		event Action<bool, INavigation> navigationEvent;
	}
}
