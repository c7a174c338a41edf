/*
 * Draws a wavy beam from this object to a target, using a trunk LineRenderer and optional branch
 * LineRenderers that spiral around it. Each LateUpdate divides the beam into points about _step
 * apart. It pushes each trunk point off the straight line with Perlin noise along two axes
 * perpendicular to the beam, and it rotates each branch point around the beam direction. Noise and
 * branch phases shift every frame so the pattern moves, and disabling the component empties every
 * line.
 */
using UnityEngine;

namespace Game.Weapon
{
	public class ProtonStream : MonoBehaviour
	{
		[SerializeField]
		private LineRenderer _trunk;
		[SerializeField]
		private float _step = 1f;
		[SerializeField]
		private float _speed = 1f;
		[SerializeField]
		private float _amplitude = 1f;
		[SerializeField]
		private float _frequency = 1f;
		[SerializeField]
		private BranchSettings[] _branches = new BranchSettings[0];

		private float _seed;
		private float _offset;
		private Vector3 _target;

		private void OnEnable()
		{
		    const float BigEnoughNumber = 500000f;
			// A fresh random seed picks a different noise row each time the stream is enabled.
			_seed = Random.Range(0f, BigEnoughNumber);
			_offset = 0f;
			for (int i = 0; i < _branches.Length; ++i)
			{
				_branches[i].Phase = Random.value;
			}
		}

		private void OnDisable()
		{
			// With zero positions the lines draw nothing while the component is off.
			_trunk.numPositions = 0;
			for (var i = 0; i < _branches.Length; ++i)
			{
				_branches[i].Renderer.numPositions = 0;
			}
		}

		public void SetTarget(Vector3 target)
		{
			_target = target;
		}

		private void LateUpdate()
		{
			var srcPosition = transform.position;
			var tgtPosition = _target;
			var direction = tgtPosition - srcPosition;
			var length = direction.magnitude;

			// Rounds up so points are at most _step apart. Length 5.5 with step 1 gives 6 steps
			// and 7 points, and the two endpoints are pinned to source and target.
			var steps = Mathf.CeilToInt(length / _step);
			// p1 is perpendicular to the beam, and p2 is perpendicular to both the beam and p1,
			// giving the plane the noise moves points in.
			Vector3 p1 = Vector3.Cross(direction, Vector3.left).normalized;
			Vector3 p2 = Vector3.Cross(direction, p1).normalized;

			_trunk.numPositions = steps + 1;
			_trunk.SetPosition(0, srcPosition);
			_trunk.SetPosition(steps, tgtPosition);

			for (var branchIndex = 0; branchIndex < _branches.Length; ++branchIndex)
			{
				var branch = _branches[branchIndex];
				var renderer = branch.Renderer;
				renderer.numPositions = steps + 1;
				renderer.SetPosition(0, srcPosition);
				renderer.SetPosition(steps, tgtPosition);
			}

			for (var step = 1; step < steps; ++step)
			{
				var phaseStep = (float)step / (float)steps;
				var phase = phaseStep * _frequency + _offset;
				// Each noise value in 0..1 minus 0.5 is scaled by 2·_amplitude, so a point moves
				// up to ±_amplitude along each perpendicular axis.
				var point = Vector3.Lerp(srcPosition, tgtPosition, phaseStep) + 2 * _amplitude * (p1 * (Mathf.PerlinNoise(phase, _seed) - 0.5f) + p2 * (Mathf.PerlinNoise(_seed, phase) - 0.5f));
				_trunk.SetPosition(step, point);

				for (var branchIndex = 0; branchIndex < _branches.Length; ++branchIndex)
				{
					var branch = _branches[branchIndex];
					// Each branch turns around the trunk point at radius Offset. With Frequency 1
					// it makes one full 360° turn over the beam's length, and Phase rotates the
					// whole spiral.
					var branchPoint = point + Quaternion.AngleAxis((phaseStep * branch.Frequency + branch.Phase) * 360f, direction) * (p1 * branch.Offset);
					branch.Renderer.SetPosition(step, branchPoint);
				}
			}

			// Lowering the offset and phases each frame scrolls the noise and spins the branches,
			// at _speed and each branch's Speed.
			_offset -= Time.deltaTime * _speed;
			for (var branchIndex = 0; branchIndex < _branches.Length; ++branchIndex)
			{
				_branches[branchIndex].Phase -= Time.deltaTime * _branches[branchIndex].Speed;
			}
		}

		[System.Serializable]
		private class BranchSettings
		{
			public LineRenderer Renderer;
			public float Offset = 1f;
			public float Frequency = 1f;
			public float Speed = 1f;

			/// <summary>
			/// Phase is not serialized; it is randomised in OnEnable and changed in LateUpdate.
			/// </summary>
			public float Phase { get; set; }
		}
	}
}
