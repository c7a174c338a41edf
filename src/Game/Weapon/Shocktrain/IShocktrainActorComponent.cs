using System.Collections.Generic;
using Game.Damage;

namespace Game.Weapon.Shocktrain
{
	/// <summary>
	/// Carries a bouncing weapon's hit traces between the shooter and its remote copies.
	/// </summary>
	public interface IShocktrainActorComponent
	{
		void SendTrace(Queue<IHitable> trace);

		Queue<IHitable> GetTrace();

		bool HasNextTrace();

		void Release();
	}
}
