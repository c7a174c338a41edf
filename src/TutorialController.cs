/*
 * Runs an in-match, step-by-step tutorial panel. Start waits for the match to leave the Unknown
 * state and for a player actor, then TutorialStart shows the first step. Each frame, Update checks
 * the current step's action: move a distance, turn the camera, or fire a weapon. NextStep advances
 * once that action is met, swapping the active step objects and the page bar. A match finish or
 * the loss of the player actor unsubscribes everything and stops early. After a stop,
 * TextAnimationFinished plays the hide animation, and HideAnimationFinished destroys the object.
 */
using System;
using Game.Actor;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// One inspector-defined step: its hint localization key, the action that completes it, the
    /// seconds it must stay up before completion counts, and objects that are active only during
    /// it.
    /// </summary>
    [Serializable]
	public class TutorialStep
	{
        public string hintLocKey;
	    public TutorialAction action;
	    public float minShowTime;
        public GameObject[] objects;
    }

    public enum TutorialAction
    {
        MOVE,
        ROTATE,
        SHOOT
    }

#pragma warning disable 0649
    
    [SerializeField]
    private UnityEngine.UI.Text _hint;

    [SerializeField]
    private TutorialProgressBar _paginator;

    [SerializeField]
    private GameObject _descriptionBoard;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private TutorialStep[] _steps;

    [Tooltip("корень из этого числа - минимальное количество метров должен проити игрок в обучении движения")]
    [SerializeField]
    private float _moveDistance;

    [Tooltip("на такой угол должен повернуться игрок от начального положения для обучения вращению башни")]
    [SerializeField]
    private float _rotateAngle;
    
#pragma warning restore 0649

    /// <summary>
    /// True between TutorialStart and TutorialStop. Update does nothing otherwise, and SetHintText
    /// picks the step hint or the completion text by it.
    /// </summary>
    private bool _tutorialInProgress;
    
    /// <summary>
    /// Set on the first Update of a ROTATE or SHOOT step so that its setup runs once; NextStep
    /// clears it.
    /// </summary>
    private bool _stepInProgress;

    /// <summary>
    /// Captured once when the tutorial starts, so every MOVE step measures from that spot, not from
    /// where the step began.
    /// </summary>
    private Vector2 _initialPosition;

    private Vector3 _initialAngle;

    private int _currentStep;

    /// <summary>
    /// Seconds accumulated in the current step and compared with its minShowTime.
    /// </summary>
    private float _timer;

    private bool _shotHappened;

    private const string MissionCompleteTag = "combat/tutor_finish"; 

    private const string SwitchTextAnimationName = "TutorialTextAnimation";

    private const string HidePanelAnimationName = "TutorialHideAnimation";

    private IActor UserActor
    {
        get { return Game.Actor.PlayerActor.instance; }
    }

    private Game.Camera.ICameraController LookCamera
    {
        get
        {
            if (Game.Camera.CameraController.instance == null) { return null; }

            return Game.Common.Iface.FindIface<Game.Camera.ICameraController>(Game.Camera.CameraController.instance);
        }
    }

    private Game.Equipment.IEquipmentSlotCollection SlotCollection
    {
        get
        {
            if (UserActor == null) { return null; }

            return Game.Common.Iface.FindIface<Game.Equipment.IEquipmentSlotCollection>(UserActor);
        }
    }
    
    private void Start()
    {	
        // Without a match nothing is subscribed and the tutorial never starts.
        if (Game.Match.Match.instance == null) { return; }

        // Unknown means the match has not begun, so the code waits for the start event; any other
        // state starts at once.
        if (Game.Match.Match.instance.matchState == Game.Match.MatchState.Unknown)
        {
            Game.Match.Match.instance.MatchStartedEvent += MatchStarted;
        }
        else
        {
            MatchStarted();
        }

		// Fades the panel out while a battle view is open and back in when the last one closes.
		Game.Core.MatchContext.BattleViewsNavigator.OnViewAppeared += Hide;
		Game.Core.MatchContext.BattleViewsNavigator.OnLastViewDisappeared += Show;
    }

    private void OnDestroy()
    {
        // Also reached when HideAnimationFinished destroys the object. Removing handlers that are
        // not subscribed has no effect in C#, so repeating this after an earlier Unsubscribe
        // changes nothing.
        Unsubscribe();
        
        _hint = null;

        _paginator = null;
    }

	private void Show(GameUI.IBattleView sender)
	{	
		if (_canvasGroup != null)
		{
			_canvasGroup.alpha = 1;
		}
    }
    
	private void Hide(GameUI.IBattleView sender)
	{
		if (_canvasGroup != null)
		{
			_canvasGroup.alpha = 0;
		}
    }

    private void MatchStarted()
    {
        // The delegate type of each event selects the overload: GameOver(IActor) here and
        // GameOver(MatchState, MatchState) on the next subscription.
        PlayerActor.InstanceChangedEvent += GameOver;

        Game.Match.Match.instance.MatchFinishedEvent += GameOver;

        // With no actor yet, ChangeActor starts the tutorial once one appears.
        if (UserActor == null)
        {
            Game.Actor.PlayerActor.InstanceChangedEvent += ChangeActor;
        }
        else
        {
            _initialPosition = new Vector2(UserActor.position.x, UserActor.position.z);

            TutorialStart();
        }
    }

    private void Unsubscribe()
    {
        Game.Actor.PlayerActor.InstanceChangedEvent -= GameOver;

        Game.Actor.PlayerActor.InstanceChangedEvent -= ChangeActor;

        Game.Camera.CameraController.InstanceChangedEvent -= ChangeCamera;

        if (LookCamera != null)
        {
            LookCamera.TransformChangeEvent -= RotateComplete;
        }

        if (Game.Match.Match.instance != null)
        {
            Game.Match.Match.instance.MatchFinishedEvent -= GameOver;
        }

        if (Game.Core.MatchContext.BattleViewsNavigator != null)
        {
            Game.Core.MatchContext.BattleViewsNavigator.OnViewAppeared -= Hide;
            Game.Core.MatchContext.BattleViewsNavigator.OnLastViewDisappeared -= Show;
        }
    }
	
    private void NextStep()
    {
        // Hides the finished step's objects; the bound check keeps an index of _steps.Length from
        // being read.
        if(_currentStep < _steps.Length)
        {
            foreach (var o in _steps[_currentStep].objects)
            {
                o.SetActive(false);
            }
        }

        // Example with 3 steps: from index 2 this reaches 3, so the else branch finishes the
        // tutorial instead of showing another step.
        _currentStep++;

        if (_currentStep < _steps.Length)
        {
            foreach (var o in _steps[_currentStep].objects)
            {
                o.SetActive(true);
            }

            _paginator.SetPage(_currentStep);

            GetComponent<Animation>().Play(SwitchTextAnimationName);

            // Clearing these makes the next ROTATE or SHOOT step run its setup again and restarts
            // the minimum show time.
            _stepInProgress = false;

            _timer = 0;
        }
        else
        {
            TutorialFinish();
        }
    }

    private void ChangeActor(IActor newActor)
    {
        // Reads the singleton rather than the argument, and keeps waiting while it is still null.
        if (UserActor != null)
        {
            Game.Actor.PlayerActor.InstanceChangedEvent -= ChangeActor;

            _initialPosition = new Vector2(UserActor.position.x, UserActor.position.z);

            TutorialStart();
        }
    }

    private void GameOver(IActor newActor)
    {
        // The player actor going away mid-tutorial ends it early.
        if (newActor == null)
        {
            Unsubscribe();

            TutorialStop();
        }
    }

    private void GameOver(Game.Match.MatchState newMatch, Game.Match.MatchState prevMatch)
    {
        // Any state other than Unknown or InProgress stops the tutorial.
        if(newMatch != Game.Match.MatchState.Unknown && newMatch != Game.Match.MatchState.InProgress)
        {
            Unsubscribe();

            TutorialStop();
        }
    }

    private void TutorialStart()
    {
        // Expects _steps to be non-empty with _currentStep at 0, so SetPage(0) shows every page as
        // not done.
        _tutorialInProgress = true;

        _descriptionBoard.SetActive(true);

        SetHintText();

        foreach (var o in _steps[_currentStep].objects)
        {
            o.SetActive(true);
        }

        _paginator.StandartShow(_steps.Length);

        _paginator.SetPage(_currentStep);
    }

    private void MoveCheck()
    {
        // MOVE has no setup, so timing starts on its first frame.
        _timer += Time.deltaTime;

        if (_timer > _steps[_currentStep].minShowTime)
        {
            // Compares the squared distance on the x-z plane with _moveDistance. Moving 3 along x
            // and 4 along z gives 25, which passes when _moveDistance is 25.
            if ((_initialPosition.x - UserActor.position.x)*(_initialPosition.x - UserActor.position.x) +
                (_initialPosition.y - UserActor.position.z)*(_initialPosition.y - UserActor.position.z) >= _moveDistance)
            {
                NextStep();
            }
        }
    }

    private void RotateCheck()
    {
        // The first frame of the step only subscribes; RotateComplete judges the turn whenever the
        // camera transform changes.
        if (!_stepInProgress)
        {
            _stepInProgress = true;

            RotateInit();
        }
        else
        {
            // The timer only advances here, and RotateComplete reads it.
            _timer += Time.deltaTime;
        }
    }

    private void ShootCheck()
    {
        if (!_stepInProgress)
        {
            _stepInProgress = true;

            ShootInit();
        }
        else
        {
            _timer += Time.deltaTime;

            if(_timer > _steps[_currentStep].minShowTime && _shotHappened)
            {
                NextStep();
            }
        }
    }

    private void Update()
    {
        if(_tutorialInProgress)
        {
            switch (_steps[_currentStep].action)
            {
                case TutorialAction.MOVE:

                    MoveCheck();

                    break;

                case TutorialAction.ROTATE:

                    RotateCheck();

                    break;

                case TutorialAction.SHOOT:

                    ShootCheck();

                    break;

                // Any other action value skips the step.
                default:

                    NextStep();

                    break;
            }
        }
    }

    private void RotateInit()
    {
        // With no camera yet, ChangeCamera retries this once a controller appears.
        if (LookCamera == null)
        {
            Game.Camera.CameraController.InstanceChangedEvent += ChangeCamera;
        }
        else
        {
            // The camera's forward vector at the start of the step is the reference for the turn.
            _initialAngle = LookCamera.cameraForward;

            LookCamera.TransformChangeEvent += RotateComplete;
        }
    } 

    private void ChangeCamera(Game.Camera.ICameraController cameraController)
    {
        if (LookCamera != null)
        {
            Game.Camera.CameraController.InstanceChangedEvent -= ChangeCamera;

            RotateInit();
        }
    }

    private void RotateComplete(int changeMask, Game.Camera.ICameraController cameraController)
    {
        if (_timer > _steps[_currentStep].minShowTime)
        {
            // Takes the yaw of each forward vector on the x-z plane with Atan2, then their
            // difference in radians.
            var yawDifference = (float)(System.Math.Atan2(cameraController.cameraForward.z, cameraController.cameraForward.x) - System.Math.Atan2(_initialAngle.z, _initialAngle.x));

            // Wraps the difference into 0 to 2π so that turns in either direction share one range;
            // for example, -30° becomes 330°.
            if (yawDifference<0) { yawDifference += Mathf.PI*2; }

            float angle = yawDifference * Mathf.Rad2Deg;

            // Passes for turns beyond _rotateAngle in either direction. With 45, a 90° turn (90)
            // or a -60° turn (300) passes, while a -30° turn (330) does not.
            if (angle > _rotateAngle && angle < 360f - _rotateAngle)
            {
                cameraController.TransformChangeEvent -= RotateComplete;

                NextStep();
            }
        }
    }

    /// <summary>
    /// Subscribes to every shooting weapon component in every equipped slot; with no such weapon
    /// the step is skipped.
    /// </summary>
    private void ShootInit()
    {
        bool subscribe = false;

        for (int i = 0; i != SlotCollection.count; i++)
        {
            if(SlotCollection[i].equipment != null)
            {
                for (int k = 0; k < SlotCollection[i].equipment.components.count; k++)
                {
                    Game.Weapon.IShootingWeapon shoot = SlotCollection[i].equipment.components[k] as Game.Weapon.IShootingWeapon;

                    if (shoot != null)
                    {
                        shoot.DidShotEvent += ShootComplete;

                        subscribe = true;
                    }
                }
            }
        }

        if (!subscribe)
        {
            NextStep();
        }
    }

    private void ShootComplete(Game.Weapon.IShootingWeapon weapon)
    {
        // Any one shot counts, but ShootCheck still waits for minShowTime before advancing.
        _shotHappened = true;

        // Drops the subscription on all weapons so later shots are ignored; this is skipped once
        // the actor is gone.
        if (SlotCollection != null)
        {
            for (int i = 0; i != SlotCollection.count; i++)
            {
                if (SlotCollection[i].equipment != null)
                {
                    for (int k = 0; k < SlotCollection[i].equipment.components.count; k++)
                    {
                        Game.Weapon.IShootingWeapon sh = SlotCollection[i].equipment.components[k] as Game.Weapon.IShootingWeapon;

                        if (sh != null)
                        {
                            sh.DidShotEvent -= ShootComplete;
                        }
                    }
                }
            }
        }
    }

    public void SetHintText()
    {
        if (_tutorialInProgress)
        {
            _hint.text = Game.Localization.Localization.GetText(_steps[_currentStep].hintLocKey);
        }
        else
        {
            _hint.text = Game.Localization.Localization.GetText(MissionCompleteTag);
        }
    }

    public void TextAnimationFinished()
    {
        // The text animation leads into hiding the panel only after the tutorial has stopped.
        if (!_tutorialInProgress)
        {
            GetComponent<Animation>().Play(HidePanelAnimationName);
        }
    }

    public void HideAnimationFinished()
    {
        // Destroying the object runs OnDestroy, which removes the remaining handlers.
        Destroy(gameObject);
    }

    private void TutorialStop()
    {
        _tutorialInProgress = false;

        // Deactivates the objects of every step, not just the current one, because a stop can come
        // mid-step.
        foreach (TutorialStep step in _steps)
        {
            foreach (GameObject o in step.objects)
            {
                o.SetActive(false);
            }
        }

        // Marks the last page done even when the stop comes from GameOver.
        _paginator.Finish();

        GetComponent<Animation>().Play(SwitchTextAnimationName);
    }

    void TutorialFinish()
    {
        TutorialStop();
    }
}
