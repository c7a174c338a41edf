using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Localization;
using Scripts.Utils;

namespace GameUI
{
   /// <summary>
   /// Кнопка типа таба с состояниями.
   /// </summary>
   [RequireComponent ( typeof ( Button ) )]
   public class BaseTabButton : MonoBehaviour
   {
      #region Properties

      /// <summary>
      /// Индекс таба.
      /// </summary>
      public int index;
      /// <summary>
      /// Спрайт выделенной кнопки.
      /// </summary>
      public Sprite selectedSprite;
      /// <summary>
      /// Спрайт невыделенной кнопки.
      /// </summary>
      public Sprite unSelectedSprite;
      /// <summary>
      /// Спрайт отлюченной кнопки.
      /// </summary>
      public Sprite disabledSprite;
      /// <summary>
      /// Отключать ли выделенную кнопку, чтобы её нельзя было нажать повторно.
      /// </summary>
      public bool disableSelected = true;
      /// <summary>
      /// Использовать ли разный текст для разных состояний кнопки.
      /// </summary>
      public bool useDifferentText;
      /// <summary>
      /// Ключ локализации для отображения текста на выбранной кнопке.
      /// </summary>
      public string selectedTextKey;
      /// <summary>
      /// Ключ локализации для отображения текста на НЕ выбранной кнопке.
      /// </summary>
      public string unselectedTextKey;
      /// <summary>
      /// Ключ локализации для отображения текста на НЕ активной кнопке.
      /// </summary>
      public string disabledTextKey;
      /// <summary>
      /// Текстовое поле кнопки.
      /// </summary>
      public Text tabText;
      /// <summary>
      /// Raised only while the button is enabled, and it carries the tab index.
      /// </summary>
      public event Action<int> onClicked;
      public event Action<bool> onSelect;
      /// <summary>
      /// Кнопка на таб.
      /// </summary>
      public Button Button { get; private set; }

      protected Text _buttonText;
      private bool _initialized;

      #endregion

      #region Methods

      /// <summary>
      /// Инициализация ссылок на игровые объекты, необходимые для отображения кнопки.
      /// </summary>
      protected virtual void Awake ()
      {
         Initialize();
      }

      /// <summary>
      /// Safe to call more than once. Awake, MarkUnSelected and Enable all call it, because a
      /// controller may touch the button before this object's own Awake has run.
      /// </summary>
      private void Initialize()
      {
         if ( _initialized )
         {
            return;
         }

         _initialized = true;

         Button = GetComponent<Button>();
         // Takes the first Text found under the button; it may be null, so every use of
         // _buttonText checks for null.
         _buttonText =  ( Text ) Button.GetComponentInChildren( typeof ( Text ) );
         if ( _buttonText != null )
         {
            _enabledTextColor = _buttonText.color;
            // The disabled colour keeps the RGB and takes a quarter of the alpha, so alpha 1
            // becomes 0.25.
            _disabledTextColor = new Color( _enabledTextColor.r, _enabledTextColor.g, _enabledTextColor.b, _enabledTextColor.a / 4 );
         }
         // Every button starts in the unselected state, with unSelectedSprite and interactable.
         MarkUnSelected();
      }

      #region Checkers

      /// <summary>
      /// Включена ли кнопка.
      /// </summary>
      protected bool _isEnabled = true;

      protected Color _enabledTextColor = Color.white;
      protected Color _disabledTextColor = Color.white;
      public bool isEnabled
      {
         get { return _isEnabled; }
      }

      /// <summary>
      /// Выбрана ли кнопка.
      /// </summary>
      public bool isSelected
      {
         get
         {
            return Button.image.sprite == selectedSprite;
         }
      }

      #endregion

      protected virtual void Start()
      {

      }

      /// <summary>
      /// Обработка уничтожения.
      /// </summary>
      private void OnDestroy()
      {
         selectedSprite = null;
         unSelectedSprite = null;
         disabledSprite = null;
      }

      /// <summary>
      /// Обработка щелчков по кнопке.
      /// </summary>
      public virtual void OnClick()
      {
         onClicked.SafeInvokeCondition(isEnabled, index);
      }

      /// <summary>
      /// Выбрать кнопку.
      /// </summary>
      public virtual void MarkSelected()
      {
         // A disabled button ignores selection and keeps its disabled sprite.
         if ( Button != null && isEnabled)
         {
            Button.image.sprite = selectedSprite;
            SetLocalizedTextForState( selectedTextKey );
            // With disableSelected set, the current tab cannot be clicked again.
            Button.interactable = !disableSelected;
            onSelect.SafeInvoke( true );
         }
      }

      /// <summary>
      /// Отказаться от выбранной кнопки.
      /// </summary>
      public virtual void MarkUnSelected()
      {
         // Initialize first, because the controller can call this before Awake.
         Initialize();
         if ( Button != null && isEnabled )
         {
            Button.image.sprite = unSelectedSprite;
            SetLocalizedTextForState( unselectedTextKey );
            Button.interactable = true;
            onSelect.SafeInvoke( false );
         }
      }

      /// <summary>
      /// Включить/отключить кнопку.
      /// </summary>
      /// <param name="enabled">true - включить кнопку, false - отключить.</param>
      public virtual void Enable( bool enabled )
      {
         Initialize();
         if ( Button != null )
         {
            if ( !enabled )
            {
               SetLocalizedTextForState( disabledTextKey );
               Button.image.sprite = disabledSprite;
               if ( _buttonText != null )
               {
                  _buttonText.color = _disabledTextColor;
               }
            }
            else
            {
               SetLocalizedTextForState( unselectedTextKey );
               Button.image.sprite = unSelectedSprite;
               if ( _buttonText != null )
               {
                  _buttonText.color = _enabledTextColor;
               }
            }
            // In both branches, interactable follows the enabled flag.
            Button.interactable = enabled;
         }
         // The flag is stored even when there is no Button.
         _isEnabled = enabled;
      }

      /// <summary>
      /// Задать текст кнопки, без локализации.
      /// </summary>
      /// <param name="text">текст.</param>
      public virtual void SetText( string text )
      {
         if ( tabText == null )
         {
            return;
         }
         tabText.text = text;
      }

      /// <summary>
      /// Установить текст кнопки, предварительно взяв его из локализации.
      /// </summary>
      /// <param name="key">ключ текста в локализации.</param>
      public virtual void SetLocalizedTextForState( string key )
      {
         // The text changes only when useDifferentText is on and the key is non-empty. Otherwise
         // the current text stays.
         if ( useDifferentText && !string.IsNullOrEmpty( key ) )
         {
            SetText( Localization.GetText( key, true ) );
         }
      }

      /// <summary>
      /// Включение/отключение кнопки.
      /// </summary>
      /// <param name="isInteractable">включен/отключен</param>
      public virtual void SetButtonInteractable( bool isInteractable )
      {
         Button.interactable = isInteractable;
      }

      /// <summary>
      /// Скрыть кнопку.
      /// </summary>
      public virtual void Hide()
      {
         gameObject.SetActive( false );
      }

      /// <summary>
      /// Показать кнопку.
      /// </summary>
      public virtual void Show()
      {
         gameObject.SetActive( true );
      }

      #endregion
   }
}
