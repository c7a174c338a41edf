/*
 * Fills a progress bar with the energy the player actor has used and shades the bar's end from the
 * cold color toward the hot color. It follows PlayerActor changes and subscribes to the current
 * actor's energy component. The bar is enabled only while that component reports enabled. Update
 * refreshes the bar on every third frame.
 */
using Game.Actor;
using Game.Common;
using UnityEngine;

public class SimpleOverheatBar : SimpleProgressBar
{
    [SerializeField] private Color _coldColor;
    [SerializeField] private Color _hotColor;
    /// <summary>
    /// Caches hot minus cold, so the end color is cold plus this difference scaled by the fill.
    /// </summary>
    private Color _colorDiff;

    /// <summary>
    /// Counts down the frames between refreshes.
    /// </summary>
    private int _skipCounter;

    private IActorEnergy _actorEnergy;

    public Color coldColor
    {
        get
        {
            return _coldColor;
        }
        set
        {
            _coldColor = value;
            UpdateColorDiff();
        }
    }

    public Color hotColor
    {
        get
        {
            return _hotColor;
        }
        set
        {
            _hotColor = value;
            UpdateColorDiff();
        }
    }

    private void UpdateColorDiff()
    {
        _colorDiff = _hotColor - _coldColor;
    }

    protected override void Start()
    {
        base.Start();

        UpdateColorDiff();

        PlayerActor.InstanceChangedEvent += PlayerActorChanged;

        PlayerActorChanged(PlayerActor.instance);
    }

    private void OnDestroy()
    {
        PlayerActor.InstanceChangedEvent -= PlayerActorChanged;

        if (_actorEnergy != null)
        {
            _actorEnergy.enablingEvent -= ActorEnergyEnabling;
            _actorEnergy = null;
        }
    }

    private void PlayerActorChanged(IActor actor)
    {
        if (_actorEnergy != null)
        {
            _actorEnergy.enablingEvent -= ActorEnergyEnabling;
        }

        if (actor != null)
        {
            _actorEnergy = actor.FindIface<IActorEnergy>();
            if (_actorEnergy != null)
            {
                _actorEnergy.enablingEvent += ActorEnergyEnabling;
                ActorEnergyEnabling(_actorEnergy.isEnabled, _actorEnergy);
                return;
            }
        }
        else
        {
            _actorEnergy = null;
        }

        // This is reached with no actor or with an actor that has no energy component, and it
        // disables the bar.
        ActorEnergyEnabling(false, null);
    }

    private void ActorEnergyEnabling(bool isEnabled, IActorEnergy actorEnergy)
    {
        enabled = isEnabled;
        // Because of this reset, the first refresh comes on the third Update after the call.
        _skipCounter = 2;
    }

    private void Update()
    {
        if ((_skipCounter -= 1) < 0)
        {
            _skipCounter = 2;
            // For example, energy 30 of maxEnergy 100 gives invPct 0.7: the bar shows 70% of max,
            // and the end color is 70% of the way from cold to hot.
            float invPct = 1f - _actorEnergy.energy / _actorEnergy.maxEnergy;
            current = max * invPct;
            SetColors(_coldColor, _coldColor + _colorDiff * invPct);
        }
    }
}
