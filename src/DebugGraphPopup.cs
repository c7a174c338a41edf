/*
 * Holds a graph popup's settings and references: line renderers with their text labels, the
 * functions that produce each graph's points, and a refresh rate bounded between 0.1 and 2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class DebugGraphPopup : MonoBehaviour
{
	public Text Legend;
	public UILineRendererExt GraphCopy;

	public float resolution = 60;

	public Scrollbar _refreshRateScrollbar;
	public Button _logAverage;

	public List<UILineRendererExt> _graphs = new List<UILineRendererExt>();
	public List<Text> _texts = new List<Text>();

	public float refreshRateMin = 0.1f;
	public float refreshRateMax = 2;

	public List<Func<Vector2>> _graphFuncs = new List<Func<Vector2>>();
}
