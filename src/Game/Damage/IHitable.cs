/*
 * Something that can be hit: its surface type, its owner, and its damage and DOT controllers.
 */
namespace Game.Damage
{
	public interface IHitable
	{
		HitType hitType
		{
			get;
		}

		object owner
		{
			get;
		}

		IDamageController damageController
		{
			get;
			set;
		}

		IDOTController dotController
		{
			get;
			set;
		}
	}
}
