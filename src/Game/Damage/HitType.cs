/*
 * Surface kinds a hit can strike, with eight custom slots for further kinds.
 */
namespace Game.Damage
{
	public enum HitType
	{
		General,
		Flesh,
		Stone,
		Metal,
		Custom0,
		Custom1,
		Custom2,
		Custom3,
		Custom4,
		Custom5,
		Custom6,
		Custom7
	}
}
