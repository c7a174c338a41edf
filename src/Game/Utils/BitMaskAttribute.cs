using System;
using UnityEngine;

namespace Game.Utils {
	/// <summary>
	/// Attribute used to make a flags-like enum show up as a bitmask in the Unity inspector.
	/// It must be applied to an int.
	/// </summary>
	public class BitMaskAttribute : PropertyAttribute
	{
		/// <value>The type of the property</value>
		public Type propType;
	
		/// <param name="type">The enum type that the property should be based on.</param>
		public BitMaskAttribute(Type type)
		{
			propType = type;
		}
	}
}
