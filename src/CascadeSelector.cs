using System.Collections.Generic;

/// <summary>
/// Spreads shadow cascade rendering over frames: each frame it picks the cascades that are due,
/// the longest-waiting first, at most cascadesPerFrame of them (-1: all that are due).
/// </summary>
public class CascadeSelector
{
	private readonly int _cascadesPerFrame;
	private readonly List<CascadeSettings> _cascades;

	public CascadeSelector(int cascadesPerFrame, List<CascadeSettings> cascades)
	{
		_cascadesPerFrame = cascadesPerFrame;
		_cascades = cascades;
	}

	/// <summary>
	/// Fills result with this frame's cascades and returns their count.
	/// </summary>
	public int GetCascades(int frame, List<CascadeSettings> result)
	{
		result.Clear();
		for (int i = 0; i < _cascades.Count; i++)
		{
			if (_cascades[i].IsDue(frame))
				result.Add(_cascades[i]);
		}

		// Longest wait first; equal waits keep the cascade order.
		result.Sort((a, b) =>
		{
			int byFrame = a.LastRenderedFrame.CompareTo(b.LastRenderedFrame);
			return byFrame != 0 ? byFrame : a.Number.CompareTo(b.Number);
		});

		if (0 <= _cascadesPerFrame && _cascadesPerFrame < result.Count)
			result.RemoveRange(_cascadesPerFrame, result.Count - _cascadesPerFrame);

		for (int i = 0; i < result.Count; i++)
			result[i].LastRenderedFrame = frame;

		return result.Count;
	}

	/// <summary>
	/// Makes every cascade due on the next frame.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < _cascades.Count; i++)
			_cascades[i].LastRenderedFrame = int.MinValue;
	}
}
