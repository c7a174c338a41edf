/*
 * Static raycast helpers for sensing obstacles, with every ray starting 5 units above the given
 * point. The direction probe casts pairs of parallel rays offset sideways and sums their hits into
 * a signed sideways vector that shows which side is more blocked.
 */
using UnityEngine;

public class BotSensor : MonoBehaviour
{
	public class SensorDirectionResult
	{
		public bool isCollisionFound;
		public Vector3 direction = Vector3.zero;
	}

	private static float _nearCollisionDistance = 40;
	private static float _betweenRayDistance = 10;
	private static float _raysCount = 2;
	private static Vector3 _offset = new Vector3(0, 5, 0);
	
	public static bool IsNearCollision(Vector3 start, Vector3 end, LayerMask mask)
	{
		// Only the origin is raised, not the end, so the ray length is the exact distance from the
		// raised point to end.
		start += _offset;
		Vector3 direction = end - start;
		float distance = direction.magnitude;
		direction.Normalize();
		
		return IsNearCollisionDirection(start, direction, distance, mask);
	}

	public static bool IsNearCollisionDirection(Vector3 start, Vector3 direction, float distance, LayerMask mask)
	{
		if(Physics.Raycast(new Ray(start, direction), distance, mask))
		{
			// Debug rays are drawn at the direction's own length, not the tested distance. Red
			// marks a hit, green a clear path.
			Debug.DrawRay(start, direction, Color.red);
			return true;		
		}
		Debug.DrawRay(start, direction, Color.green);
		return false;
	}

	public static SensorDirectionResult GetDirectionToCollision(Vector3 start, Vector3 direction, LayerMask mask)
	{
		SensorDirectionResult result = new SensorDirectionResult();
		start += _offset;
		// Horizontal axis perpendicular to the heading. A vertical direction gives a zero axis, so
		// all rays then start at one point and the result direction is zero.
		Vector3 betweenRay = Vector3.Cross(direction, Vector3.up);
		betweenRay.Normalize();
		
		int directionResult = 0;
		int collisionFound = 0;
		for(int i = 0; i < _raysCount; i++)
		{
			// With 2 rays and 10 units of spacing, the offsets are 10 and 20 units on each side,
			// and every ray is 40 units long.
			Vector3 delta = _betweenRayDistance * betweenRay * (i + 1);
			if(Physics.Raycast(new Ray(start + delta, direction), _nearCollisionDistance, mask))
			{
				directionResult++;
				collisionFound++;
				Debug.DrawRay(start + delta, direction, Color.red);		
			}

			if(Physics.Raycast(new Ray(start - delta, direction), _nearCollisionDistance, mask))
			{
				directionResult--;
				collisionFound++;
				Debug.DrawRay(start - delta, direction, Color.red);		
			}
		}
		
		result.isCollisionFound = collisionFound > 0;
		// Hits on the + side add 1 and hits on the - side subtract 1. Two + side hits alone give 2
		// * betweenRay; equal hits on both sides give zero while isCollisionFound stays true.
		result.direction = (float)directionResult * betweenRay;

		return result;
	}

	public static SensorDirectionResult GetDirectionToCollisionTarget(Vector3 start, Vector3 target, LayerMask mask)
	{
		// Heading is taken from the unraised start; GetDirectionToCollision raises the origin
		// afterwards.
		Vector3 direction = target - start;
		
		return GetDirectionToCollision(start, direction, mask);
	}
}
