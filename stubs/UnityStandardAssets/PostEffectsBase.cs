// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the base
// class PostEffectsBase with the members FadeInOutController calls. As in the Standard Assets, a
// missing shader disables the effect, and a supported shader gets a material made for it once.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
		protected bool isSupported = true;

		public virtual bool CheckResources()
		{
			Debug.LogWarning("CheckResources () for " + ToString() + " should be overwritten.");
			return isSupported;
		}

		protected bool CheckSupport(bool needDepth)
		{
			isSupported = true;
			if (!SystemInfo.supportsImageEffects)
			{
				NotSupported();
				return false;
			}
			return true;
		}

		protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
		{
			if (s == null)
			{
				Debug.Log("Missing shader in " + ToString());
				enabled = false;
				return null;
			}
			if (s.isSupported && m2Create != null && m2Create.shader == s)
			{
				return m2Create;
			}
			if (!s.isSupported)
			{
				NotSupported();
				Debug.Log("The shader " + s.ToString() + " on effect " + ToString() + " is not supported on this platform!");
				return null;
			}
			m2Create = new Material(s);
			m2Create.hideFlags = HideFlags.DontSave;
			return m2Create;
		}

		protected void ReportAutoDisable()
		{
			Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
		}

		private void NotSupported()
		{
			enabled = false;
			isSupported = false;
		}
	}
}
