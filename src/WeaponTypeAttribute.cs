using UnityEngine;
using System;
namespace Game.Weapon
{
	public class WeaponTypeAttribute : PropertyAttribute
	{
		public WeaponTypeAttribute()
		{
		}
	}
}
