/*
 * Coordinates a group of accordion toggle buttons. Awake numbers each button by its list order and
 * subscribes to its toggle callback. When a button turns on, the scrollable list moves to sit just
 * after it among its siblings, the index is recorded, and that button's filling strategy is raised
 * through OnButtonToggled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
    public class Accordion : MonoBehaviour
    {
        [SerializeField]
        private List<AccordionButton> _accordeonButtons;
        public RectTransform ScrollableList;

        public int currentButton = -1;

        public event System.Action<PlayerList.FillingStrategy> OnButtonToggled;

        public void BlockButtons(bool state)
        {
            _accordeonButtons.ForEach(x => x.SetBlockState(state));
        }

        public void ForceToggleButton(int id, bool state)
        {
            // Ids past the end of the list, or a missing list, are ignored.
            if (_accordeonButtons == null || id >= _accordeonButtons.Count)
            {
                return;
            }

            _accordeonButtons[id].SetState(state);
        }

        private void Awake()
        {
            int i = 0;
            _accordeonButtons.ForEach(x =>
            {
                x.ButtonId = i++;
                x.OnToggle += OnButtgonToggled;
            });
        }

        private void OnButtgonToggled(int id, bool state)
        {
            if (state)
            {
                // Places the list directly after the opened button when that button's sibling
                // index equals its id; for example, id 2 gives index 3.
                ScrollableList.SetSiblingIndex(id + 1);
                currentButton = id;

                if (OnButtonToggled != null)
                {
                    OnButtonToggled(_accordeonButtons[id].fillingStrategy);
                }
            }
        }
    }
}
