/*
 * Chooses a CanvasScaler scale factor from a table of minimum sizes, using the smaller of screen
 * width and height as the "height". Awake applies defaultScale, then picks an entry from the sizes
 * in Game.LOD.CommonQuality, and picks again whenever the device configuration changes. In
 * multi-window mode, Update also reads Screen each frame and picks again when the smaller side
 * changes.
 */
using System;
using ZENRIVAN.NativeServices;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class ChangeScaleFactorByHeight : MonoBehaviour
{
	/// <summary>
	/// Keep entries in ascending minHeight order, because UpdateScale takes the highest index whose
	/// minHeight is met.
	/// </summary>
	public ChangeScaleFactorByHeight.HeightToScale[] scaleFactors;

	private int _selectedScaleIndex;

	public float defaultScale = 1f;

	private CanvasScaler _scaler;

	private int _currentHeight;

	public void Awake()
	{
		this._scaler = base.GetComponent<CanvasScaler>();
		this._scaler.scaleFactor = this.defaultScale;
		this.UpdateScale(Math.Min(Game.LOD.CommonQuality.currentScreenWidth, Game.LOD.CommonQuality.currentScreenHeight));
		PlatformManagement.OnDeviceConfigurationChanged += new Action<PlatformManagement.DeviceInfo>(this.PlatformManagementOnDeviceConfigurationChanged);
	}

	private void PlatformManagementOnDeviceConfigurationChanged(PlatformManagement.DeviceInfo deviceInfo)
	{
		this.UpdateScale(Math.Min(Game.LOD.CommonQuality.currentScreenWidth, Game.LOD.CommonQuality.currentScreenHeight));
	}

	private void OnDestroy()
	{
		PlatformManagement.OnDeviceConfigurationChanged -= new Action<PlatformManagement.DeviceInfo>(this.PlatformManagementOnDeviceConfigurationChanged);
	}

	private void Update()
	{
		if (PlatformManagement.CurrentDevice.InMultiWindowMode)
		{
			int height = Math.Min(Screen.width, Screen.height);
			// _currentHeight is set in UpdateScale, so the table is scanned only when the smaller
			// side actually changes.
			if (height != this._currentHeight)
			{
				this.UpdateScale(height);
			}
		}
	}

	public int GetScaleIndex()
	{
		return this._selectedScaleIndex;
	}

	public void SetScaleFactor(int index)
	{
		this._scaler.scaleFactor = this.scaleFactors[index].scaleFactor;
		this._selectedScaleIndex = index;
	}

	public void UpdateScale(int height)
	{
		this._currentHeight = height;
		// Scans from the end. Example: minHeights 0, 720 and 1080 with height 900 select index 1.
		// If no entry matches, the scale factor and index keep their old values, but
		// _currentHeight still takes the new height.
		for (int i = this.scaleFactors.Length - 1; i >= 0; i--)
		{
			if ((float)height >= this.scaleFactors[i].minHeight)
			{
				this.SetScaleFactor(i);
				return;
			}
		}
	}

	[Serializable]
	public class HeightToScale
	{
		public float minHeight;

		public float scaleFactor;
	}
}
