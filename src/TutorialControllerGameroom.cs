/*
 * Runs the same step-driven tutorial flow as TutorialController, with its own copy of the state
 * and handlers. It waits for the match and the player actor, checks the current step's MOVE,
 * ROTATE or SHOOT condition each frame, and advances through NextStep until the steps run out. It
 * differs in two places: NextStep also clears the shot flag, so each SHOOT step needs a new shot,
 * and a normal finish calls Player.CompleteBattleTutorial before stopping, which an early stop
 * from GameOver does not.
 */
using System;
using Game.Actor;
using UnityEngine;

public class TutorialControllerGameroom : MonoBehaviour
{
    /// <summary>
    /// Inspector data per step: the hint key, the completing action, the minimum seconds on screen,
    /// and objects shown only while the step is current.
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
    /// Gates Update and selects between the step hint and the completion text.
    /// </summary>
    private bool _tutorialInProgress;
    
    /// <summary>
    /// Marks that the setup of the current ROTATE or SHOOT step has already run.
    /// </summary>
    private bool _stepInProgress;

    /// <summary>
    /// Holds x and z of the actor at tutorial start; MOVE distances are measured from here for
    /// every MOVE step.
    /// </summary>
    private Vector2 _initialPosition;

    private Vector3 _initialAngle;

    private int _currentStep;

    private float _timer;

    /// <summary>
    /// Set by ShootComplete and cleared by NextStep.
    /// </summary>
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
        // Nothing is subscribed when no match exists.
        if (Game.Match.Match.instance == null) { return; }

        // A match still in Unknown has not started, so the tutorial waits for MatchStartedEvent.
        if (Game.Match.Match.instance.matchState == Game.Match.MatchState.Unknown)
        {
            Game.Match.Match.instance.MatchStartedEvent += MatchStarted;
        }
        else
        {
            MatchStarted();
        }

		// Hides the panel while any battle view is open and restores it when the last one closes.
		Game.Core.MatchContext.BattleViewsNavigator.OnViewAppeared += Hide;
		Game.Core.MatchContext.BattleViewsNavigator.OnLastViewDisappeared += Show;
    }

    private void OnDestroy()
    {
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
        // Both GameOver overloads attach here; the compiler matches each one to its event's
        // delegate signature.
        PlayerActor.InstanceChangedEvent += GameOver;

        Game.Match.Match.instance.MatchFinishedEvent += GameOver;

        // A missing actor defers the start to ChangeActor.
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
        // The bound check avoids reading _steps at index _steps.Length.
        if(_currentStep < _steps.Length)
        {
            foreach (var o in _steps[_currentStep].objects)
            {
                o.SetActive(false);
            }
        }

        // After the last step the index equals _steps.Length, and TutorialFinish runs instead of
        // showing a step.
        _currentStep++;

        if (_currentStep < _steps.Length)
        {
            foreach (var o in _steps[_currentStep].objects)
            {
                o.SetActive(true);
            }

            _paginator.SetPage(_currentStep);

            GetComponent<Animation>().Play(SwitchTextAnimationName);

            _stepInProgress = false;

            _timer = 0;

            // Resetting the flag means a shot taken during an earlier step does not complete a
            // later SHOOT step.
            _shotHappened = false;
        }
        else
        {
            TutorialFinish();
        }
    }

    private void ChangeActor(IActor newActor)
    {
        // Ignores the argument and checks the singleton; once it is set, the handler removes
        // itself and starts the tutorial.
        if (UserActor != null)
        {
            Game.Actor.PlayerActor.InstanceChangedEvent -= ChangeActor;

            _initialPosition = new Vector2(UserActor.position.x, UserActor.position.z);

            TutorialStart();
        }
    }

    private void GameOver(IActor newActor)
    {
        if (newActor == null)
        {
            Unsubscribe();

            TutorialStop();
        }
    }

    private void GameOver(Game.Match.MatchState newMatch, Game.Match.MatchState prevMatch)
    {
        // Stops on any match state other than Unknown or InProgress.
        if(newMatch != Game.Match.MatchState.Unknown && newMatch != Game.Match.MatchState.InProgress)
        {
            Unsubscribe();

            TutorialStop();
        }
    }

    /// <summary>
    /// Needs at least one step; _currentStep is still 0, so the page bar starts with no page done.
    /// </summary>
    private void TutorialStart()
    {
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
        _timer += Time.deltaTime;

        if (_timer > _steps[_currentStep].minShowTime)
        {
            // Squared x-z distance from the start position: a 6-unit move along x gives 36, which
            // passes when _moveDistance is 36 or less.
            if ((_initialPosition.x - UserActor.position.x)*(_initialPosition.x - UserActor.position.x) +
                (_initialPosition.y - UserActor.position.z)*(_initialPosition.y - UserActor.position.z) >= _moveDistance)
            {
                NextStep();
            }
        }
    }

    private void RotateCheck()
    {
        // Setup happens on the first frame only; after that the frame just adds time, and
        // RotateComplete decides completion.
        if (!_stepInProgress)
        {
            _stepInProgress = true;

            RotateInit();
        }
        else
        {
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

                // Unlisted action values advance past the step.
                default:
                    NextStep();
                    break;
            }
        }
    }

    private void RotateInit()
    {
        // Without a camera, waits for ChangeCamera to call this again.
        if (LookCamera == null)
        {
            Game.Camera.CameraController.InstanceChangedEvent += ChangeCamera;
        }
        else
        {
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
            // Difference of the two yaw angles, each from Atan2 of the forward vector's z and x.
            var yawDifference = (float)(System.Math.Atan2(cameraController.cameraForward.z, cameraController.cameraForward.x) - System.Math.Atan2(_initialAngle.z, _initialAngle.x));

            // A negative difference gets 2π added, so a -90° turn reads as 270°.
            if (yawDifference<0) { yawDifference += Mathf.PI*2; }

            float angle = yawDifference * Mathf.Rad2Deg;

            // Accepts turns larger than _rotateAngle either way: with 30, readings of 40 or 300
            // pass, while 20 or 340 do not.
            if (angle > _rotateAngle && angle < 360f - _rotateAngle)
            {
                cameraController.TransformChangeEvent -= RotateComplete;

                NextStep();
            }
        }
    }

    /// <summary>
    /// Hooks ShootComplete to each shooting weapon component found in the actor's equipment; with
    /// none found, the step advances at once.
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
        _shotHappened = true;

        // Unhooks from every weapon after the first shot, so only the flag carries the result to
        // ShootCheck.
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
        // Before TutorialStop this shows the current step's hint; afterward it shows the
        // completion text.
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
        // Plays the hide animation only once the tutorial has stopped.
        if (!_tutorialInProgress)
        {
            GetComponent<Animation>().Play(HidePanelAnimationName);
        }
    }

    public void HideAnimationFinished()
    {
        // OnDestroy then runs Unsubscribe.
        Destroy(gameObject);
    }

    private void TutorialStop()
    {
        _tutorialInProgress = false;

        // Every step's objects are deactivated because a stop can interrupt any step.
        foreach (TutorialStep step in _steps)
        {
            foreach (GameObject o in step.objects)
            {
                o.SetActive(false);
            }
        }

        // Animates the final page as done, even on an early stop.
        _paginator.Finish();

        GetComponent<Animation>().Play(SwitchTextAnimationName);
    }

    void TutorialFinish()
    {
        // Recorded only on a normal finish through NextStep, not on a stop from GameOver.
        Player.CompleteBattleTutorial();

        TutorialStop();
    }
}
