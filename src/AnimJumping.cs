/*
 * Jump component that sets an animator "jump" flag and applies the physical impulse only when the
 * base animation layer enters a state tagged jump. Jump subscribes to the animation controller's
 * tag-change event, and CheckBaseLayerStateTagChange handles entering and leaving that tag, then
 * unsubscribes. Root motion is turned off for the flight and back on only if the mech is grounded
 * when the jump state ends.
 */
using System;
using Game.Actor;
using Game.AnimActor;
using UnityEngine;

public class AnimJumping : ActorComponent, IJumping
{
    [Serializable]
    public class Config
    {
        public float jumpVertImpulse;

        public float jumpHorizImpulse;

        public AudioClip jumpAudioClip;

        public AudioSource audioSource;
    }

    private MechDynamics _mechDynamics;

    private AnimationController _animController;

    private IMotion _motion;

    private bool _isJumping;

    private float _jumpVertImpulse;
    private float _jumpHorizImpulse;
    private AudioClip _jumpAudioClip;
    private AudioSource _audioSource;

    /// <summary>
    /// The same hash serves as the animator bool parameter and as the state tag compared in
    /// CheckBaseLayerStateTagChange.
    /// </summary>
    private static int _jumpId = Animator.StringToHash("jump");

    public AnimJumping(Config config)
    {
        _jumpVertImpulse = config.jumpVertImpulse;
        _jumpHorizImpulse = config.jumpHorizImpulse;
        _jumpAudioClip = config.jumpAudioClip;
        _audioSource = config.audioSource;

        // The clip is cleared when either piece is missing, so the later null check alone decides
        // whether sound plays.
        if (_jumpAudioClip == null || _audioSource == null)
        {
            _jumpAudioClip = null;
        }
    }

    public override void OnActorStart()
    {
        _mechDynamics = actor.FindIface<MechDynamics>();
        _animController = actor.FindIface<AnimationController>();
        
        // Motion is looked up only when a horizontal impulse is configured; with zero or less,
        // jumps are purely vertical.
        if (0 < _jumpHorizImpulse)
        {
            _motion = actor.FindIface<IMotion>();
        }
    }

    protected override void RemoveComponent()
    {
        _mechDynamics = null;
        _animController = null;
        _motion = null;

        base.RemoveComponent();
    }

    public void Jump()
    {
        // _isJumping stops a second subscription while a jump is in progress.
        if (_mechDynamics.isGrounded && !_isJumping)
        {
            _isJumping = true;
            _animController.BaseLayerStateTagChangeEvent += CheckBaseLayerStateTagChange;
            _animController.animator.SetBool(_jumpId, true);
        }
    }

    private void CheckBaseLayerStateTagChange(int nextTagId, int prevTagId)
    {
        if (nextTagId == _jumpId)
        {
            _animController.animator.SetBool(_jumpId, false);
            _animController.applyRootMotion = false;

            var jumpDirection = Vector3.zero;

            if (_motion != null && _motion.isMoving)
            {
                // Example: moveDirection (1,0,0), speedFactor 0.5 and jumpHorizImpulse 4 give an
                // impulse of 2 on x.
                jumpDirection = _motion.moveDirection * _motion.speedFactor;
                jumpDirection.x *= _jumpHorizImpulse;
                jumpDirection.z *= _jumpHorizImpulse;
            }
            else
            {
                jumpDirection.z = jumpDirection.x = 0f;
            }

            jumpDirection.y = _jumpVertImpulse;
            // Velocity is zeroed so that the impulse alone sets the launch speed.
            _mechDynamics.rigidbody.velocity = Vector3.zero;
            _mechDynamics.rigidbody.AddForce(jumpDirection, ForceMode.Impulse);

            if (!ReferenceEquals(_jumpAudioClip, null))
            {
                _audioSource.clip = _jumpAudioClip;
                _audioSource.Play();
            }
        }
        else if (prevTagId == _jumpId)
        {
            _isJumping = false;
            _animController.BaseLayerStateTagChangeEvent -= CheckBaseLayerStateTagChange;

            if (_mechDynamics.isGrounded)
            {
                _animController.applyRootMotion = true;
            }
        }
    }
}
