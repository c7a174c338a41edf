using System;
using UnityEngine;
using Game.AnimActor;
using Game.Utils;
using Game.Common;

/// <summary>
/// Tracks grounded and landing state from vertical velocity and a downward raycast, toggles root
/// motion and plays the landing sound.
/// </summary>
public class MechDynamics : Game.Actor.ActorComponent, Game.Common.IUpdatable
{
		/// <summary>
		/// Number of consecutive updates with vertical speed below the threshold that are needed
		/// before the robot counts as grounded.
		/// </summary>
		private const int VertStabilityDetectionCount = 10;
	
		private static int _landingId = Animator.StringToHash("landing");
	
		// Собственное состояние
		private bool _aimatorIsLanding;
		private int _vertStabilityCounter;

		// Ссылки на компоненты актора
		private Transform _actorRoot;
		private Game.AnimActor.AnimationController _animController;

		// Параметры сконструированные из конфига
		private float _sqVertVelocityTreshold;
		private Vector3 _groundTestOriginOffset;
		private float _groundTestDistance;
		private float _maxDistanceToGround;
		private float _minLandingVertVelocity;
		private float _minLandingDistance;
		private LayerMask _groundLayerMask;
		// Фоновый звук посадки на землю при прыжке с последующим ударом
		private AudioClip _landingAudioClip;
		private AudioSource _audioSource ;

		private Game.Equipment.IEquipmentSlotCollection _slotCollection;

		[Serializable]
		public class Config
		{
				public float sqVertVelocityTreshold;
				public Vector3 groundTestOriginOffset;
				public float groundTestDistance;
				public float maxDistanceToGround;
				public float minLandingVertVelocity;
				public float minLandingDistance;
				public AudioClip landingAudioClip;
				public AudioSource audioSource ;
		}
		
		public MechDynamics(Config config)
		{
				_sqVertVelocityTreshold = config.sqVertVelocityTreshold;
				_groundTestOriginOffset = config.groundTestOriginOffset;
				_groundTestDistance = config.groundTestDistance;
				_maxDistanceToGround = config.maxDistanceToGround;
				_minLandingVertVelocity = config.minLandingVertVelocity;
				_minLandingDistance = config.minLandingDistance;
				_groundLayerMask = Game.Utils.TeamLayerUtils.DefaultLayerMask;
				_landingAudioClip = config.landingAudioClip;
				_audioSource = config.audioSource ;
				// Without both a clip and a source there is nothing to play, so the clip is
				// cleared and DoUpdate skips the sound.
				if(_landingAudioClip == null || _audioSource == null )
				{
					_landingAudioClip = null;
				}
		}

		/// <summary>
		/// Удобный способ получения физического тела, чтобы не вызывать каждый раз actor.rigidbody
		/// </summary>
		public Rigidbody rigidbody { get; private set; }

		/// <summary>
		/// Робот на земле? (для доступа извне)
		/// </summary>
		public bool isGrounded { get; private set; }

		/// <summary>
		/// Переход на землю
		/// </summary>
		private void Ground()
		{
				isLanding = false;

				_animController.applyRootMotion = isGrounded = true;
		}

		/// <summary>
		/// Переход с земли
		/// </summary>
		private void Unground()
		{
				// Вылетели с земли
				_animController.applyRootMotion = isGrounded = false;
		}

		/// <summary>
		/// РОбот в состоянии падения?
		/// </summary>
		public bool isLanding { get; private set; }

		/// <summary>
		/// Переход в состояние падения
		/// </summary>
		private void Landing()
		{
		    isLanding = true;

				// Включение анимации landing в контроллере
				_animController.animator.SetBool(_landingId, _aimatorIsLanding = true);
		}

		// IUpdatable
		IUpdatable IUpdatable.next { get; set; }
		IUpdatable IUpdatable.prev { get; set; }

		public void DoUpdate()
		{
				// Clears the landing flag only once the animator has reached a state tagged
				// "landing", so the sound starts with the animation.
				if (_aimatorIsLanding && _animController.baseLayerActiveStateTagID == _landingId)
				{
						// Отключить landing, если он записан в аниматоре
						_animController.animator.SetBool(_landingId, _aimatorIsLanding = false);

					
						// Если есть звук посадки на землю - включаем его
						if(!ReferenceEquals(default(AudioClip),_landingAudioClip) )
						{
							_audioSource.clip = _landingAudioClip;
							_audioSource.Play();
						}
				}

				// Вертикальная скорость
				// Считаем, что величина может быть отрицательной и положительной
				float vertVelocity = rigidbody.velocity.y;
				// Squaring makes the test independent of sign; the threshold is configured already
				// squared.
				float sqVertVelocity = vertVelocity * vertVelocity;

				// Slow vertical motion only grounds the robot after the counter runs out. Any
				// faster frame resets it to 10, so ten slow updates in a row are needed.
				if (sqVertVelocity < _sqVertVelocityTreshold)
				{
						// Скорость меньше определённого порога, значит робот приземлился
						if (!isGrounded)
						{
								// Даём задержку на изменение состояния
								if (--_vertStabilityCounter <= 0)
								{
										// Устанавливаем приземление только после того, как скорость
										// ОЧЕНЬ ДЛИТЕЛЬНОЕ время будет в определённом интервале
										Ground();
								}
						}
				}
				else
				{
						// Робот двигается
						_vertStabilityCounter = VertStabilityDetectionCount;

						// Делаем raycast, чтобы выяснить сколько метров до земли
						var rootPosition = _actorRoot.localPosition;
						// Uses the root's local position, so the ray origin matches world space
						// only while the root has no parent transform.
						var originPos = rootPosition + _groundTestOriginOffset;

						RaycastHit hit;
						var raycastHasHit = Physics.Raycast(originPos, Vector3.down, out hit, _groundTestDistance,
						                                    _groundLayerMask);
						if (raycastHasHit)
						{
								// Земля в прямой видимости
								if (hit.distance < _maxDistanceToGround)
								{
										// Робот вплотную рядом с землёй
										// но ещё не приземлился
										if (!isGrounded)
										{
												Ground();
										}
								}
								else
								{
										// далеко от земли
										if (isGrounded)
										{
												// с земли упал
												// в воздухе
												Unground();
										}

										// Enters landing only while falling faster than the
										// configured speed and higher than the configured
										// distance, and never twice in a row.
										if (!isLanding && vertVelocity < _minLandingVertVelocity &&
										    _animController.baseLayerActiveStateTagID != _landingId &&
										    _minLandingDistance < hit.distance)
										{
												// Анимация контроллера не проиграла приземляение
												// Судим по состоянию в подслое базового слоя аниматора
										    Landing();
										}
								}
						}
						else if (isGrounded)
						{
								// RaycastHit вернул отсутствие земли. Такого быть не должно, но на всякий
								// случай...
								isLanding = false;
								Unground();
						}
				}
		}

		private void OnEquipmentChange(
				Game.Common.CollectionChangeInfo<Game.Equipment.IEquipment> changeInfo,
				Game.Equipment.IEquipmentSlot slot)
		{
				// При изменении комплектации сбрасывем центр масс
				// таким образом заставляем физику правильно пересчитать центр масс робота.
				rigidbody.centerOfMass = Vector3.zero;
		}

		/// <summary>
		/// Leaves the update queue and unsubscribes before dropping references, so no late callback
		/// sees null fields.
		/// </summary>
		protected override void RemoveComponent()
		{
		  Game.Common.UpdateQueue.RemoveFromUpdateQueue(this);

				if (_slotCollection != null)
				{
						_slotCollection.EquipmentChangedEvent -= OnEquipmentChange;
						_slotCollection = null;
				}

				_actorRoot = null;
				rigidbody = null;
				_animController = null;

				base.RemoveComponent();
		}

		public override void OnActorStart()
		{
				_animController = Game.Common.Iface.FindIface<Game.AnimActor.AnimationController>(actor);
				rigidbody = (actor as Game.Actor.IPhysical).rigidbody;
				_actorRoot = actor.root;

				_slotCollection = Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(actor);
				if (_slotCollection != null)
				{
						_slotCollection.EquipmentChangedEvent += OnEquipmentChange;
				}
		}

		public override void OnActorActivate()
		{
				// Zero center of mass here and on equipment change relies on the physics engine to
				// recompute it, as the comment in OnEquipmentChange states.
				rigidbody.centerOfMass = Vector3.zero;

				// Инициализируем режим на земле
				Ground();

				// Подключаемся к общему циклу обработки
				Game.Common.UpdateQueue.AddToUpdateQueue(this);
		}

		public override void OnActorDeactivate()
		{
				Game.Common.UpdateQueue.RemoveFromUpdateQueue(this);
		}
}
