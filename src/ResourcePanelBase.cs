/*
 * Shared base for resource panels. It holds the container that sub-panels are parented under and
 * the list of those sub-panels, and passes Suspend and Unsuspend on to each one so they drop and
 * restore their message subscriptions together.
 */
using System.Collections.Generic;
using Game.Mail;
using static Price;
using UnityEngine;

public class ResourcePanelBase : MonoBehaviour
{
    [SerializeField]
    protected RectTransform _container;
    protected readonly List<BaseSubPanel> _subPanels = new List<BaseSubPanel>();

    public void SetParent(RectTransform targetTransform)
    {
        gameObject.transform.SetParent(targetTransform, false);
    }

    public void Suspend()
    {
        _subPanels.ForEach(x => x.Suspend());
    }

    public void Unsuspend()
    {
        _subPanels.ForEach(x => x.Unsuspend());
    }
}
