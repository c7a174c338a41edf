/*
 * Puts the attached Rigidbody to sleep once, then removes this component.
 */
using UnityEngine;

namespace Game.Common
{
	public class RigidbodySleep : MonoBehaviour
	{
		void Start()
		{
			var body = GetComponent<Rigidbody>();
			if (body != null)
				body.Sleep();
			Destroy(this);
		}
	}
}
