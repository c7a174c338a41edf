/*
 * Unity property attribute carrying a property name, fixed at construction, and a freely settable
 * IsDirty flag.
 */
using UnityEngine;

public class SetPropertyAttribute : PropertyAttribute
{
    public SetPropertyAttribute(string name)
    {
        Name = name;
    }

    public string Name
    {
        get;
        private set;
    }

    public bool IsDirty
    {
        get; set;
    }
}
