/*
 * A weapon control that exposes a 2D direction and signals when its state changes.
 */
using UnityEngine;
using System;

public interface IWeaponControl 
{
	Vector2 direction { get; }
    
	event Action<IWeaponControl> ControlStateChangedEvent;
}
