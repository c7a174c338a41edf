using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Convex hull helpers for the trapezoidal shadow map maths.
/// </summary>
public static class Convexhull2D
{
	/// <summary>
	/// Twice the signed area of the triangle a, b, c: positive when they turn counter-clockwise,
	/// zero when they are in a line.
	/// </summary>
	public static float ccw(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}

	/// <summary>
	/// The area of the convex hull of the points (monotone chain, then the shoelace formula).
	/// </summary>
	public static float area(List<Vector2> points)
	{
		if (points == null || points.Count < 3)
			return 0f;

		var sorted = new List<Vector2>(points);
		sorted.Sort((p, q) => p.x != q.x ? p.x.CompareTo(q.x) : p.y.CompareTo(q.y));

		var hull = new Vector2[sorted.Count * 2];
		int count = 0;
		for (int i = 0; i < sorted.Count; i++)
		{
			while (count >= 2 && ccw(hull[count - 2], hull[count - 1], sorted[i]) <= 0f)
				count--;
			hull[count++] = sorted[i];
		}
		for (int i = sorted.Count - 2, lower = count + 1; i >= 0; i--)
		{
			while (count >= lower && ccw(hull[count - 2], hull[count - 1], sorted[i]) <= 0f)
				count--;
			hull[count++] = sorted[i];
		}

		// The last point repeats the first.
		float doubled = 0f;
		for (int i = 0; i < count - 1; i++)
			doubled += hull[i].x * hull[i + 1].y - hull[i + 1].x * hull[i].y;
		return Mathf.Abs(doubled) * 0.5f;
	}
}
