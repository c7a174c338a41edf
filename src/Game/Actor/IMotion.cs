using System;
using UnityEngine;

namespace Game.Actor
{
	/// <summary>
	/// For example, speedFactor 0.5 moves at half speed; keep it within the documented [0;1].
	/// </summary>
	public interface IMotion
	{
		/// <summary>
		/// выполняется ли перемещение
		/// </summary>
		bool isMoving { get; }
		
		/// <summary>
		/// направление перемещения отностельно глобальной системы координат
		/// </summary>
		Vector3 moveDirection { get; set; }
		
		/// <summary>
		/// доля скорости, для определения сиюминутной скорости перемещения, величина должна быть в [0;1]
		/// </summary>
		float speedFactor { get; set; }

		float speedScale { get; set; }

		float speedFactorMax { get; }

		/// <summary>
		/// начать перемещения в указанном направлении указанной долей скорости
		/// </summary>
		void Move(Vector3 direction, float speedFactor);

		/// <summary>
		/// начать перемещения в указанном направлении указанной долей скорости
		/// Лишь на указанное время будет заблокирована смена положения (отключено неинерционное перемещение)
		/// </summary>
		void Move(Vector3 direction, float speedFactor, float damping);

		/// <summary>
		/// приращение позиции за последний кадр
		/// </summary>
		Vector3 deltaPosition { get; }

		/// <summary>
		/// Raised with a flag and the moving actor when the motion state changes.
		/// </summary>
		event Action<bool, IActor> MotionStateChangedEvent; 

		/// <summary>
		/// directionLocked, ability and InAir are settable flags that other components can toggle.
		/// </summary>
		bool directionLocked { get; set; }

		bool ability { get; set; }

		bool InAir { get; set; }
	}
}
