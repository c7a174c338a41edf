/*
 * Empty class whose only member is a no-argument constructor that does nothing.
 */
using UnityEngine;

public class Anchors {

	public Anchors () {
	
	}
}
