/*
 * Keeps the GridLayoutGroup's constraintCount equal to the number of active children that take
 * part in layout, capped at maxConstraint. It recounts at Start, on inspector edits through
 * OnValidate, and whenever Unity reports a change in the child list; ExecuteInEditMode makes this
 * run in the editor as well.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets constraint to active child objects count, capped at maxConstraint
/// </summary>
[RequireComponent(typeof(GridLayoutGroup)), ExecuteInEditMode()]
public class GridLayoutFlexibleConstraint : MonoBehaviour
{
    private GridLayoutGroup _group;

    [SerializeField]
    private int maxConstraint = 3;

    /// <summary>
    /// Reused for every GetComponents query so the recount does not allocate a new list per child.
    /// </summary>
    private List<ILayoutIgnorer> _queryCache = new List<ILayoutIgnorer>();

    private void Start()
    {
        this.OnTransformChildrenChanged();
    }

    private void OnValidate()
    {
        this.OnTransformChildrenChanged();
    }

    private void OnTransformChildrenChanged()
    {
        var constraint = 0;
        for (int i = 0, s = this.transform.childCount; i < s; i++)
        {
            var child = this.transform.GetChild(i);
            if (child != null && child.gameObject.activeInHierarchy)
            {
                // A child with no ILayoutIgnorer counts; a child with ignorers counts if at least
                // one of them has ignoreLayout false.
                child.GetComponents<ILayoutIgnorer>(this._queryCache);
                if (this._queryCache.Count == 0)
                {
                    constraint++;
                }
                else
                {
                    for (int j = 0, l = this._queryCache.Count; j < l; j++)
                    {
                        if (!this._queryCache[j].ignoreLayout)
                        {
                            constraint++;
                            break;
                        }
                    }
                }
            }
        }

        // Clearing drops the references to the last queried child's components.
        this._queryCache.Clear();

        // OnValidate can run before Start, so the group is looked up on demand.
        this._group = this._group ?? GetComponent<GridLayoutGroup>();
        // Example: five counted children with maxConstraint 3 give 3; two counted children give 2.
        this._group.constraintCount = Mathf.Min(maxConstraint, constraint);
    }
}
