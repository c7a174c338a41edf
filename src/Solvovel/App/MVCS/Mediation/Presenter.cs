/*
 * Unity component base that turns Awake and OnDestroy into the OnRegister and OnRemove hooks that
 * subclasses override.
 */
using UnityEngine;

namespace Solvovel.App.MVCS.Mediation
{
	public class Presenter : MonoBehaviour
	{
		public Presenter()
		{}

        private void Awake()
        {
            OnRegister();
        }

        private void OnDestroy()
        {
            OnRemove();
        }

        protected virtual void OnRegister()
        { }

        protected virtual void OnRemove()
        { }
	}
}
