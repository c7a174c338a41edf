/*
 * Holds inspector values that Garage3DMechList.ApplySettings copies onto the list; mechZshift
 * becomes the local z of every slot's spawn point.
 */
using UnityEngine;
using GameUI;
namespace GameUI
{
	public class Garage3DMechListSettings : MonoBehaviour 
	{
		public float mechZshift;
		public bool setNeightborsGhost = false;
		#region List settings
		public Garage3DMechList.CameraAlign cameraAlign;
		public float minSlotsViewSize = 2.0f;
		public float maxSlotsViewSize = 3.5f;

		public float scrollStopEpsilon = 0.1f;
		public float scrollPerioud = 0.03f;
		
		#endregion List settings
		public GameObject selectionMarkPrefab;
	}
}
