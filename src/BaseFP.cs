using Game.AnimActor;
using UnityEngine;

/// <summary>
/// Foot placement: after the animator has posed the mech, each foot is put down on the ground
/// below it (found by a ray from footRayHeight above the foot, reaching as far below), so the
/// feet follow slopes; a foot with no ground under it is left as posed.
/// </summary>
public class BaseFP : MonoBehaviour, IAnimDependantUpdate
{
	[SerializeField]
	private Transform[] _feet = new Transform[0];

	[SerializeField]
	private float _footRayHeight = 1f;

	[SerializeField]
	private float _footHeight;

	[SerializeField]
	private LayerMask _groundMask = ~0;

	public void AfterAnimatorUpdate()
	{
		for (int i = 0; i < _feet.Length; i++)
		{
			var foot = _feet[i];
			if (foot == null)
				continue;
			Vector3 position = foot.position;
			RaycastHit hit;
			if (Physics.Raycast(position + Vector3.up * _footRayHeight, Vector3.down, out hit, _footRayHeight * 2f, _groundMask))
			{
				position.y = hit.point.y + _footHeight;
				foot.position = position;
			}
		}
	}
}
