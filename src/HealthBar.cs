/*
 * Drives a progress bar from an actor's hit points. Setting actor moves the HPChangedEvent
 * subscription to the new actor's IDamageController and caches its max and current HP; each later
 * HP change pushes current over max into the bar taken from progressBarObj.
 */
using UnityEngine;
using Game.Actor;
using Game.Common;
using Game.Damage;

public class HealthBar : MonoBehaviour, IActorDependent, IFloatValueDependent
{
    public MonoBehaviour progressBarObj;

    private IDamageController _damageController;
    private IFloatValueDependent _progressBar;

    private float _maxHp = 1;
    private float _currentHP = 1;
	
	void Start ()
	{
	    if (progressBarObj != null)
	    {
	        // If progressBarObj does not implement IFloatValueDependent, _progressBar stays null
	        // and UpdateProgressBar does nothing.
	        _progressBar = progressBarObj as IFloatValueDependent;
	    }
	}

    public IActor actor
    {
        set
        {
            // Unsubscribing first means switching actors leaves no handler on the old controller.
            if (_damageController != null)
            {
                _damageController.HPChangedEvent -= Damaged;
                _damageController = null;
            }

            if (value != null)
            {
                _damageController = value.FindIface<IDamageController>();

                if (_damageController != null)
                {
                    _maxHp = _damageController.maxHP;
                    _damageController.HPChangedEvent += Damaged;
                    _currentHP = _damageController.hp;
                    return;
                }
            }

            // With no actor or no damage controller, current HP becomes 0 while _maxHp keeps its
            // last value.
            _currentHP = 0;
        }
    }

    public float floatValue
    {
        set
        {
            // Clamps to the 0..1 range before forwarding, so 1.4 becomes 1 and -0.2 becomes 0.
            if (value > 1)
            {
                value = 1;
            }

            if (value < 0)
            {
                value = 0;
            }

            _progressBar.floatValue = value;
        }
    }

    void OnDestroy()
    {
        // Assigning null unsubscribes from the damage controller so it stops holding and calling
        // this destroyed bar.
        actor = null;
    }

    private void Damaged(IDamageController damageController, DamageInfo damageInfo)
    {
        _currentHP = damageController.hp;
        UpdateProgressBar();
    }

    private void UpdateProgressBar()
    {
        if (_progressBar == null)
        {
            return;
        }

        float value;
        // A non-positive max HP shows a full bar instead of dividing by it; otherwise 30 of 120 HP
        // gives 0.25. This ratio is not clamped, unlike the floatValue setter.
        if (_maxHp <= 0)
        {
            value = 1;
        }
        else
        {
            value = _currentHP / _maxHp;
        }
        _progressBar.floatValue = value;
    }
}
