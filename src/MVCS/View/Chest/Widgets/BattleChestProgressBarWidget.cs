/*
 * Shows a battle chest's honor cell as two sliders. One is fixed at the previous session's honor;
 * the other animates honor from its starting value up to the target, frame by frame. SetData
 * caches the honor state, derives the cell's honor range from the midpoints toward the previous
 * and next chests, and picks one of three cell states. Update then moves progress toward the
 * target and switches state as the cell bounds are crossed. When the target is reached while the
 * cell is current, the honor state is marked issued once and announced through
 * OnStateNewHonorReached.
 */
using MVCS.View.Chest.Battle;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Chest.Widgets
{
    public class BattleChestProgressBarWidget : Widget
    {
        [HideInInspector] public readonly Signal OnUpdateChestStatus = new Signal();
        [HideInInspector] public readonly Signal<HonorAddition> OnStateNewHonorReached = new Signal<HonorAddition>();

        private BattleChestInfoMessageWrapper _data;

        /// <summary>
        /// Honor value currently shown; Update moves it toward the target honor each frame.
        /// </summary>
        private float _progressHonor;
        private HonorAddition _honorState;
        private const float ProgressSpeed = 1.5f;
        private int _cellMinHonor;
        private int _cellMaxHonor;

        private enum CellState
        {
            Unreached,
            Current,
            Filled
        }

        /// <summary>
        /// Unreached is the starting state, so an Update before any SetData takes the branch that
        /// returns on missing data.
        /// </summary>
        private CellState _state = CellState.Unreached;

        private Slider OldChestProgress {
            get { return _.GetComponent<Slider>("#chestOldProgressSlider"); }
        }

        private Slider NewChestProgress {
            get { return _.GetComponent<Slider>("#chestNewProgressSlider"); }
        }

        private Transform CurrentHonorValue {
            get { return _.GetComponent<Transform>("#chestNewProgressSlider#honorPointsPanel"); }
        }

        private Text CurrentHonorValueLabel {
            get { return _.GetComponent<Text>("#chestNewProgressSlider#honorPointsPanel#label"); }
        }

        private float StepSize {
            // Per-frame honor step, scaled so the whole gain takes about 1/1.5 s. From 100 to 190
            // gives 90 * 1.5 = 135 honor per second, about 0.67 s.
            get { return (_data.Honor.ToHonor - _data.Honor.FromHonor) * ProgressSpeed * Time.deltaTime; }
        }

        public void SetData(BattleChestInfoMessageWrapper data)
        {
            SetRoot();

            _data = data;
            // A new honor state restarts the animation, from the target when it was already issued
            // and from the start value otherwise. Passing the same state again keeps the current
            // progress.
            if (_data.Honor != _honorState) {
                _honorState = _data.Honor;
                _progressHonor = _honorState.Issued ? _honorState.ToHonor : _honorState.FromHonor;
            }

            // The cell spans from the midpoint with the previous chest to the midpoint with the
            // next, using integer division. Example: previous 100, required 200 and next 300 give
            // minimum 150 and maximum 250; with no previous chest the minimum is 0.
            _cellMaxHonor = _data.ChestInfo.RequiredHonor + (_data.NextChestHonor - _data.ChestInfo.RequiredHonor)/2;
            _cellMinHonor = _data.PrevChestHonor > 0 ? _data.ChestInfo.RequiredHonor - (_data.ChestInfo.RequiredHonor - _data.PrevChestHonor)/2 : 0;

            ActualizeProgressBar();
        }

        private void ActualizeProgressBar()
        {
            CurrentHonorValueLabel.text = Mathf.FloorToInt(_progressHonor).ToString();
            SetupProgressBar(OldChestProgress, _data.Honor.PrevSessionHonor);
            // Past the maximum the cell is filled, below the minimum it is hidden, and otherwise
            // it shows partial progress and the honor label.
            if (_progressHonor > _cellMaxHonor) {
                _state = CellState.Filled;
                SetFilled();
            } else if (_progressHonor < _cellMinHonor) {
                _state = CellState.Unreached;
                SetUnreached();
            } else {
                _state = CellState.Current;
                SetCurrent();
            }
        }

        private void SetFilled()
        {
            // The maximum equals the next chest's honor only when next and required honor are
            // equal, so in that case the bar stops at the half that marks the requirement.
            NewChestProgress.value = _cellMaxHonor == _data.NextChestHonor ? 0.5f : 1.0f;
            NewChestProgress.gameObject.SetActive(true);
            CurrentHonorValue.gameObject.SetActive(false);
        }

        private void SetUnreached()
        {
            NewChestProgress.gameObject.SetActive(false);
            CurrentHonorValue.gameObject.SetActive(false);
        }

        private void SetCurrent()
        {
            SetupProgressBar(NewChestProgress, _progressHonor);
            CurrentHonorValue.gameObject.SetActive(true);
        }

        private void SetupProgressBar(Slider slider, float currentHonor)
        {
            // Zero when the requirement equals the cell minimum; the first half is then full once
            // the requirement is reached.
            // Example: minimum 150, required 200, honor 175 gives 25/50*0.5 = 0.25.
            int total = (_data.ChestInfo.RequiredHonor - _cellMinHonor);
            float current = currentHonor < _cellMinHonor ? 0.0f : (currentHonor - _cellMinHonor);
            float normalized = total > 0 ? (current / total) * 0.5f : (currentHonor >= _data.ChestInfo.RequiredHonor ? 0.5f : 0.0f);
            // The second half of the bar covers required honor up to the cell maximum. Example:
            // required 200, maximum 250 and honor 225 give 0.5 + 25/50*0.5 = 0.75.
            int chestFilled = _cellMaxHonor - _data.ChestInfo.RequiredHonor;
            float chestCurrent = currentHonor < _data.ChestInfo.RequiredHonor ? 0.0f : (currentHonor - _data.ChestInfo.RequiredHonor);
            float normalizedChest = chestFilled > 0 ? (chestCurrent / chestFilled) * 0.5f : 0.0f;
            float resultProgress = Mathf.Clamp(normalized, 0.0f, 0.5f) + Mathf.Clamp(normalizedChest, 0.0f, 0.5f);
            slider.gameObject.SetActive(true);
            slider.normalizedValue = resultProgress;
        }

        private void Update()
        {
            if (_state == CellState.Current) {
                bool isHonorIssuedMissed = false;
                // Progress keeps stepping while it is below the target; once at or above it, the
                // target counts as reached.
                if (_data.Honor.ToHonor - _progressHonor > float.Epsilon) {
                    _progressHonor += StepSize;
                    CurrentHonorValueLabel.text = ((int) _progressHonor).ToString();
                    SetupProgressBar(NewChestProgress, _progressHonor);
                } else {
                    isHonorIssuedMissed = true;
                }
                // Leaving the cell stops further stepping, since Update only advances in the
                // current and unreached states. The event below then fires only if the target was
                // also reached.
                if (_progressHonor > _cellMaxHonor) {
                    _state = CellState.Filled;
                    SetFilled();
                    if (_data.Honor.ToHonor - _progressHonor < float.Epsilon) {
                        isHonorIssuedMissed = true;
                    } 
                }
                // Issued is set on the shared honor state, so the event fires once for this state.
                if (isHonorIssuedMissed && !_honorState.Issued) {
                    _honorState.Issued = true;
                    OnStateNewHonorReached.Dispatch(_honorState);
                }
            } else if (_state == CellState.Unreached) {
                if (_data == null || _data.Honor == null) return;
                // Progress rises toward the cell minimum only if the target reaches the cell. On
                // reaching it, progress snaps to the minimum and the state is re-evaluated, which
                // makes the cell current so the animation continues from there.
                if (_data.Honor.ToHonor >= _cellMinHonor) {
                    _progressHonor += StepSize;
                    if (_progressHonor >= _cellMinHonor) {
                        _progressHonor = _cellMinHonor;
                        ActualizeProgressBar();
                    }
                }
            }
        } 

        public void Dispose()
        {
            this.DisposeBy();
        }
    }
}
