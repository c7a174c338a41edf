using System;
using UnityEngine;
using Scripts.Utils;

namespace GameUI
{
   /// <summary>
   /// Keeps one selected tab among tabButtons. Selection matches BaseTabButton.index, not the
   /// position in the array.
   /// </summary>
   public class BaseTabController : MonoBehaviour
   {
      /// <summary>
      /// Кнопки табов.
      /// </summary>
      public BaseTabButton[] tabButtons;

      /// <summary>
      /// Текущий выделенный подэкран.
      /// </summary>
      protected int _currentTabIndex;

      /// <summary>
      /// Если false, нажатия на кнопки табов игнорируются.
      /// </summary>
      public bool activate = true;

      /// <summary>
      /// Нажатие на кнопку таба.
      /// </summary>
      public event Action<int> onTabClicked;

      /// <summary>
      /// Изменился активный таб.
      /// </summary>
      public event Action<int> onTabChanged;

      #region Propeties

      /// <summary>
      /// Активный таб.
      /// </summary>
      public int CurrentTabIndex
      {
         get
         {
            return _currentTabIndex;
         }
      }

      #endregion

      #region Methods

      protected virtual void Start()
      {
         SubscribeToEvents();

         // Subscribes first, then applies the initial selection, which is index 0 unless a
         // subclass has changed it.
         MakeTabSelected( _currentTabIndex );
      }

      protected virtual void OnDestroy()
      {
         UnSubscribeFromEvents();
      }

      /// <summary>
      /// Подписка на нажатия кнопок табов.
      /// </summary>
      protected virtual void SubscribeToEvents()
      {
         foreach ( BaseTabButton button in tabButtons )
         {
            button.onClicked += OnTabClicked;
         }
      }

      protected virtual void UnSubscribeFromEvents()
      {
         foreach (var button in tabButtons)
         {
            // Buttons can be destroyed before this controller during teardown, so null entries are
            // skipped.
            if ( button != null )
            {
               button.onClicked -= OnTabClicked;
            }
         }
      }

      /// <summary>
      /// Обработка щелчка по кнопке переключения таба.
      /// </summary>
      /// <param name="index">порядковый номер нажатой кнопки - передается из кнопки.</param>
      protected virtual void OnTabClicked( int index )
      {
         if ( !activate )
         {
            return;
         }

         onTabClicked.SafeInvoke( index );
         // onTabChanged fires only for a different tab. It runs before SelectTab, so handlers
         // still see the old CurrentTabIndex.
         onTabChanged.SafeInvokeCondition( index != _currentTabIndex, index );
         SelectTab( index );
      }

      /// <summary>
      /// Возвращает таб по его индексу.
      /// </summary>
      public virtual BaseTabButton GetTab( int index )
      {
         // This uses the array position, while SelectTab matches button.index. The two agree only
         // when each button's index equals its position.
         if ( index < 0 || index >= tabButtons.Length )
         {
            return null;
         }
         return tabButtons[index];
      }

      /// <summary>
      /// Пометить указанный таб выделенным, остальные снять выделения.
      /// </summary>
      public virtual void MakeTabSelected( int index )
      {
         // The index is stored even if no button has it.
         _currentTabIndex = index;
         // Order matters: unselect everything first, then select. Otherwise the unselect pass
         // would clear the new selection.
         MarkAllUnSelected();
         MarkButtonSelected( index );
      }

      /// <summary>
      /// Выделяет кнопку с определённым индексом.
      /// </summary>
      /// <param name="index">Индекс выделяемой кнопки</param>
      protected virtual void MarkButtonSelected( int index )
      {
         foreach ( BaseTabButton button in tabButtons )
         {
            if ( button.index == index )
            {
               // If several buttons share the index, all of them are selected.
               button.MarkSelected();
            }
         }
      }

      /// <summary>
      /// Снять выделения со всех табов.
      /// </summary>
      protected virtual void MarkAllUnSelected()
      {
         foreach ( BaseTabButton button in tabButtons )
         {
            button.MarkUnSelected();
         }
      }


      /// <summary>
      /// Скрывает все табы.
      /// </summary>
      public virtual void HideAllTabs()
      {
         foreach ( var tile in tabButtons )
         {
            tile.Hide();
         }
      }

      /// <summary>
      /// Выбрать таб.
      /// </summary>
      /// <param name="index">Индекс выбранного таба, начиная с 0.</param>
      public virtual void SelectTab( int index )
      {
         // Looks the index up among the button indices, not the array bounds.
         if ( index < 0 || !TabExists( index ) )
         {
            return;
         }
         MakeTabSelected( index );
      }

      /// <summary>
      /// Показать таб.
      /// </summary>
      /// <param name="index">Индекс выбранного таба, начиная с 0.</param>
      public virtual void ShowTab( int index )
      {
         if ( index < 0 || index >= tabButtons.Length )
         {
            return;
         }
         tabButtons[index].Show();
      }

      /// <summary>
      /// Отключить таб.
      /// </summary>
      /// <param name="index">Индекс выключенного таба.</param>
      public virtual void DisableTab( int index )
      {
         if ( index < 0 || index >= tabButtons.Length )
         {
            return;
         }
         tabButtons[index].Enable( false );
         // Reapplies the current selection so the remaining enabled buttons show the right state.
         // Disabled ones ignore the marking.
         MakeTabSelected( _currentTabIndex );
      }

      /// <summary>
      /// Отключает все табы.
      /// </summary>
      public virtual void DisableAllTabs()
      {
         foreach (BaseTabButton button in tabButtons)
         {
            button.Enable( false );
         }
         MakeTabSelected( _currentTabIndex );
      }

      /// <summary>
      /// Включить таб.
      /// </summary>
      /// <param name="index">Индекс включенного таба.</param>
      public virtual void EnableTab( int index )
      {
         if ( index < 0 || index >= tabButtons.Length )
         {
            return;
         }
         tabButtons[index].Enable( true );
         // Enable(true) leaves the tab unselected, so the current selection is reapplied. This
         // restores it if the re-enabled tab is the current one.
         MakeTabSelected( _currentTabIndex );
      }

      private bool TabExists( int index )
      {
         foreach ( BaseTabButton button in tabButtons )
         {
            if ( button.index == index )
            {
               return true;
            }
         }
         return false;
      }

      public void EnableAndShowTab( int index )
      {
         EnableTab( index );
         ShowTab( index );
      }
      #endregion
   }
}
