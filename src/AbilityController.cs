/*
 * Moves ability controls into slots laid out in the editor. Awake records each placeholder's
 * anchored position and parent, then destroys the placeholder. PlaceControl later puts a control
 * under the parent of slot index, at the same anchored position. Drag events from placed controls
 * reach OnDrag, which passes them to the touch pad. Instance is set by each Awake and is cleared
 * only by that same object when it is destroyed.
 */
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class AbilityController : MonoBehaviour
{
    [SerializeField]
    private TouchPad                _touchPad;

    [SerializeField]
    private RectTransform[]         _controlTransforms;
    /// <summary>
    /// Indexed in step with _parent. Both are filled from _controlTransforms in Awake, so a slot
    /// index must be below the number of placeholders.
    /// </summary>
    private Vector2[]               _controlLocalPositions;
    private Transform[]             _parent;

    private AbilityView             _view;

    public static AbilityController Instance
    {
        get;
        private set;
    }

    public void PlaceControl(int index, GameObject go)
    {
        // Only the most recently placed view stays subscribed. The previous view is unsubscribed,
        // so its drags no longer reach the touch pad.
        if(_view != null)
            _view.OnDragEvent -= OnDrag;
        // go must carry an AbilityView, because the handler is attached without a null check.
        _view = go.GetComponent<AbilityView>();
        _view.OnDragEvent += OnDrag;
        go.transform.SetParent(_parent[index], false);

        var rectTransform = go.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = _controlLocalPositions[index];
        }
    }

    public void PlaceControl(int index, GameUI.Gameplay.Abilities.AbilityCustomizableController controller)
    {
        // Unlike the GameObject overload, this one neither unsubscribes an earlier control nor
        // stores this controller in _view.
        controller.OnDragEvent += OnDrag;
        controller.transform.SetParent(_parent[index], false);
        
        var rectTransform = controller.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = _controlLocalPositions[index];
        }
    }

    void Awake()
    {
        int count           = _controlTransforms.Length;
        _controlLocalPositions = new Vector2[count];
        _parent             = new Transform[count];
        for (int i = 0; i < count; i++)
        {
            _controlLocalPositions[i] = _controlTransforms[i].anchoredPosition;
            _parent[i]   = _controlTransforms[i].parent;
            // The placeholder is destroyed once its layout is captured, so only the recorded
            // position and parent stay in use.
            Destroy(_controlTransforms[i].gameObject);
        }

        Instance = this;
    }

    void OnDestroy()
    {
        if (object.ReferenceEquals(Instance, this))
            Instance = null;

        for (int i = 0; i < _parent.Length; i++)
        {
            _parent[i] = null;
            _controlTransforms[i] = null;
        }
        _parent = null;
        _controlTransforms = null;
    }

    //Обход проблемы ScrollRect на ios, когда перехватывается драг с виртуальных кнопок от кастомайзера ОУ
    public void OnDrag(BaseEventData data)
    {
        _touchPad.OnDrag(data);
    }
}
