/*
 * Contract for accumulating damage-over-time values, reporting the accumulated and maximum
 * amounts. Its event passes the value, an accumulation degree and the hit point by ref.
 */
using UnityEngine;

namespace Game.Damage
{
	public delegate void OnDOTValueAccumulated(float value, float accumulationDegree, ref Vector3 point);

	public interface IDOTController
	{
		float maxAccumulatedValue { get; }
		float accumulatedValue { get; }
		float AccumulateValue(float value, ref Vector3 point);
		/// <summary>
		/// This overload also hands back the accumulated amount through an out parameter.
		/// </summary>
		float AccumulateValue(float value, ref Vector3 point, out float accumulatedValue);
		event OnDOTValueAccumulated DOTValueAccumulatedEvent;
	}
}
