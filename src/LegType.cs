/*
 * Leg positions as a Flags enum of powers of two, so LEFT and FRONT combine to 5.
 */
using System;

[Serializable]
[Flags]
public enum LegType
{
	LEFT = 1,
	RIGTH = 2,
	FRONT = 4,
	REAR = 8
}
