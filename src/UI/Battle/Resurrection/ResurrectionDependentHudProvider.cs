/*
 * Base for HUD elements that exist only with resurrection on. If resurrection is off at Start, the
 * object hides and Initialize runs once the service reports it enabled. Otherwise Initialize runs
 * at once. Registrations tied to the component are disposed on destroy.
 */
using Game.Core;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace UI.Battle.Resurrection
{
    public class ResurrectionDependentHudProvider : MonoBehaviour
    {
        protected virtual void Start()
        {
            if (!MatchContext.ResurrectionService.IsEnabled)
            {
                MatchContext.ResurrectionService.OnResurrectionServiceEnabled.MapListener(Initialize).DisposeWith(this);
                gameObject.SetActive(false);
                return;
            }

            Initialize();
        }

        protected virtual void Initialize() { }

        protected virtual void OnDestroy()
        {
            this.DisposeBy();
        }
    }
}
