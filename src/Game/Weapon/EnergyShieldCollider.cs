/*
 * Moves a shield collider onto the energy or physical layer of a team, chosen by _absorbType, and
 * toggles the collider; both calls do nothing without an assigned collider.
 */
namespace Game.Weapon
{
	using Game.Team;
	using Game.Utils;
	using UnityEngine;

	public class EnergyShieldCollider : MonoBehaviour
	{
		private enum AbsorbType
		{
			Energy,
			Physical
		}

		[SerializeField]
		private AbsorbType _absorbType = AbsorbType.Energy;
		[SerializeField]
		private Collider _collider;


		public void SetTeam(Team team)
		{
			if (_collider == null) return;

			switch (_absorbType)
			{
				case AbsorbType.Energy:
					_collider.gameObject.layer = TeamLayerUtils.GetEnergyLayer(team.index);
					break;
				case AbsorbType.Physical:
					_collider.gameObject.layer = TeamLayerUtils.GetPhysicalLayer(team.index);
					break;
			}
		}

		public void SetActive(bool active)
		{
			if (_collider != null)
				_collider.enabled = active;
		}
	}
}
