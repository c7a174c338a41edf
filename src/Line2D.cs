using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line in the plane for the trapezoidal shadow map maths: a point on it (A) and its unit
/// direction. Distances to it are signed: positive on the left of the direction.
/// </summary>
public class Line2D
{
	private readonly Vector2 _a;
	private readonly Vector2 _direction;

	public Line2D(Vector2 a, Vector2 b)
		: this(a, b - a, true)
	{
	}

	private Line2D(Vector2 a, Vector2 direction, bool normalize)
	{
		_a = a;
		_direction = normalize ? direction.normalized : direction;
	}

	public Vector2 getA()
	{
		return _a;
	}

	/// <summary>
	/// The perpendicular line through A.
	/// </summary>
	public Line2D ortho()
	{
		return new Line2D(_a, new Vector2(-_direction.y, _direction.x), false);
	}

	/// <summary>
	/// The parallel line through the point.
	/// </summary>
	public Line2D parallel(Vector2 point)
	{
		return new Line2D(point, _direction, false);
	}

	public float distpoint(Vector2 point)
	{
		Vector2 offset = point - _a;
		return _direction.x * offset.y - _direction.y * offset.x;
	}

	/// <summary>
	/// The point farthest from the line on either side (the first of equals; zero for none).
	/// </summary>
	public Vector2 maxPointToLine(List<Vector2> points)
	{
		Vector2 result = Vector2.zero;
		float max = -1f;
		for (int i = 0; i < points.Count; i++)
		{
			float distance = Mathf.Abs(distpoint(points[i]));
			if (max < distance)
			{
				max = distance;
				result = points[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Writes where the two lines cross; parallel lines do not cross, and the result is left as it
	/// was.
	/// </summary>
	public static bool intersect(ref Vector2 result, Line2D first, Line2D second)
	{
		float denominator = first._direction.x * second._direction.y - first._direction.y * second._direction.x;
		if (Mathf.Abs(denominator) < 1e-12f)
			return false;
		Vector2 offset = second._a - first._a;
		float t = (offset.x * second._direction.y - offset.y * second._direction.x) / denominator;
		result = first._a + first._direction * t;
		return true;
	}
}
