/*
 * Supplies force vectors that the force-adder components sum and apply to a mech. Each supplier is
 * a MonoBehaviour with a ForceVector property that is read every time force is applied. Its Init
 * hook lets it cache actor interfaces before the first read. The variants give scaled gravity,
 * gravity only while grounded or only while airborne, motion direction, speed-scaled motion with a
 * fixed vertical part, and a constant vector.
 */
using UnityEngine;
using Game.Actor;
using Game.Common;

namespace Game.Abilities.Components.PhysicsComponents.ForceAdders
{
    public abstract class ForceVectorSupplier : MonoBehaviour
    {
        public abstract Vector3 ForceVector { get; }

        /// <summary>
        /// Default does nothing; suppliers that read actor state override it to cache what they
        /// need.
        /// </summary>
        public virtual void Init(IActor actor)
        {
            
        }
    }

    public class GravityForceVectorSupplier : ForceVectorSupplier
    {
        [SerializeField]
        private Vector3 _multiplier;

        /// <summary>
        /// Scales world gravity per axis, e.g. gravity (0,-9.81,0) with multiplier (1,-2,1) gives
        /// (0,19.62,0).
        /// </summary>
        public override Vector3 ForceVector
        {
            get
            {
                Vector3 vector = Physics.gravity;

                vector.x *= _multiplier.x;
                vector.y *= _multiplier.y;
                vector.z *= _multiplier.z;

                return vector;
            }
        }
    }

    public class GravityForceVectorSupplierWithGroundedCondition : GravityForceVectorSupplier
    {
        [SerializeField]
        private bool _workOnGround;

        private MechDynamics _mechDynamics;

        public override Vector3 ForceVector
        {
            get
            {
                // Returns gravity only when the grounded state matches _workOnGround: true means
                // on the ground only, false means in the air only.
                if (_workOnGround == _mechDynamics.isGrounded)
                    return base.ForceVector;

                return Vector3.zero;
            }
        }

        /// <summary>
        /// Only caches the mech dynamics; the base Init does nothing, so nothing is skipped here.
        /// </summary>
        public override void Init(IActor actor)
        {
            _mechDynamics = Iface.FindIface<MechDynamics>(actor);
        }
    }

    public class MotionDirectionForceVectorSupplier : ForceVectorSupplier
    {
        [SerializeField]
        private float _multiplier;

        private IMotion _motion;

        public override Vector3 ForceVector
        {
            get { return _motion.moveDirection * _multiplier; }
        }

        public override void Init(IActor actor)
        {
            _motion = Iface.FindIface<IMotion>(actor);
        }
    }

    public class NormalizedVelocityForceVectorSupplier : ForceVectorSupplier
    {
        [SerializeField]
        private Vector3 _multiplier;

        private IMotion _motion;

        public override Vector3 ForceVector
        {
            get
            {
                Vector3 vector;
                // With no motion found, or while not moving, only the fixed vertical part is
                // returned.
                if (_motion != null && _motion.isMoving)
                {
                    // The horizontal part follows the move direction scaled by speed, while y is
                    // replaced outright by _multiplier.y, e.g. direction (1,0,0), speedFactor 0.5
                    // and multiplier (4,3,4) give (2,3,0).
                    vector = _motion.moveDirection * _motion.speedFactor;
                    vector.x *= _multiplier.x;
                    vector.z *= _multiplier.z;

                    vector.y = _multiplier.y;
                }
                else
                {
                    // All three components are assigned before the return, so the uninitialised
                    // local is fully set.
                    vector.z = vector.x = 0;
                    vector.y = _multiplier.y;
                }

                return vector;
            }
        }

        public override void Init(IActor actor)
        {
            _motion = Iface.FindIface<IMotion>(actor);
        }
    }

    public class SimpleForceVectorSupplier : ForceVectorSupplier
    {
        [SerializeField]
        private Vector3 _forceVector;

        public override Vector3 ForceVector
        {
            get { return _forceVector; }
        }
    }
}
