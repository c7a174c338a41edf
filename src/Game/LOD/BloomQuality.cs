/*
 * Holds serializable bloom quality settings: a list of blur passes, plus the intensity, threshold,
 * pass index and shader name used by the bloom effect. BloomQuality supplies a BloomProperties
 * instance as its default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Game.LOD;
using Game.Mail;

using ZENRIVAN.NativeServices;
using Game.Core;

namespace Game.LOD
{
	[Serializable]
	public class BlurSettings
	{
		public int		finalBlitPass		= 0;
		public float	blurSize;
		/// <summary>
		/// Number of right shifts applied to the source width when sizing this blur pass's target.
		/// For example, 0 keeps the full width and 1 halves it.
		/// </summary>
		public int		blurHorizDownScale	= 0;
		public int		blurVertDownScale	= 0;
	}

	[Serializable]
	public class BloomProperties : QualityProperties
	{
		public	bool	enabled				= false;
		public List <BlurSettings> blurSettings = new List <BlurSettings> ();

		public	float	lowIntensity;
		public	float	threshhold;
		public	float	intensity;
		public	int		bloomPassIndex		= 0;
		public	float	bloomMultiplier;
		public	string	bloomShader;

		public	int		qualityLevel;
	}

	[Serializable]
	public class BloomQuality : SerializableQuality
	{
		#region implemented abstract members of Quality

		protected override QualityProperties CreateDefault ()
		{
			// A fresh instance keeps the field initialisers: bloom disabled and an empty blur
			// list.
			return	new BloomProperties();
		}

		#endregion
	}
}
