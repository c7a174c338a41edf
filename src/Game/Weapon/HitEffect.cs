/*
 * A pooled hit effect that moves to a local position, calls Activated and emits its particle
 * effect along a normal, which points straight up when none is given.
 */
namespace Game.Weapon
{
	using Audio;
	using ObjectCache;
	using ParticleEffects;
	using UnityEngine;

	public class HitEffect : PooledObject
	{
		public ParticleHitEffectConfig particleEffect;

		private HitSound _sound;

		public override void Activate()
		{
			this.Activate(this.transform.localPosition);
		}

		public override void Activate(Vector3 pos)
		{
			this.ActivateInvisible(pos);
			var norm = new Vector3(0.0f, 1.0f, 0.0f);
			this.particleEffect.Emit(ref pos, ref norm);
		}

		public void Activate(Vector3 pos, Vector3 normal)
		{
			this.ActivateInvisible(pos);
			this.particleEffect.Emit(ref pos, ref normal);
		}

		public void ActivateInvisible(Vector3 pos)
		{
			this.transform.localPosition = pos;
			this.Activated();
		}

		/// <summary>
		/// Invisible activation only positions a HitEffect and emits no particles. Any other cached
		/// object is activated normally.
		/// </summary>
		public static void Activate(CachedObject cachedObject, Vector3 pos, bool isVisible)
		{
			if(!isVisible)
			{
				var hitEffect = cachedObject as HitEffect;
				if(hitEffect != null)
				{
					hitEffect.ActivateInvisible(pos);
					return;
				}
			}
			cachedObject.Activate(pos);
		}

		/// <summary>
		/// An effect whose hit sound is still playing cannot be reused from the pool.
		/// </summary>
		public override bool CanBeUsed()
		{
			if(this._sound == null)
			{
				return base.CanBeUsed();
			}
			return base.CanBeUsed() && !this._sound.IsPlaying;
		}

		protected override void Awake()
		{
			base.Awake();
			this.particleEffect.Require();
			this._sound = this.GetComponent<HitSound>();
		}
	}
}
