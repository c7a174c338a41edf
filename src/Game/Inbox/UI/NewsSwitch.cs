/*
 * Switch whose toggle count can be changed at run time. New toggles are made from a prefab loaded
 * in Awake, and surplus toggles are destroyed from the end. Both paths copy the list, empty the
 * switch, edit the copy and hand it back with SetToggles. That sequence unhooks and rehooks every
 * toggle, turns each one off and clears the selection to -1.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Inbox.UI
{
    public class NewsSwitch : Switch
    {
        [SerializeField] private string _togglePrefabPath;
        private Object _togglePrefab;

        private void Awake()
        {
            _togglePrefab = Resources.Load(_togglePrefabPath);
        }

        public void SetToggleCount(int count)
        {
            // A negative count is treated as zero.
            if (count < 0)
            {
                count = 0;
            }

            if (count == ToggleCount)
            {
                return;
            }

            if (count > ToggleCount)
            {
                InsertToggles(count - ToggleCount);
            }
            else
            {
                RemoveToggles(ToggleCount - count);
            }
        }

        private void InsertToggles(int count)
        {
            List<Toggle> toggles = Toggles;
            // Emptying the switch first unhooks its handler from every current toggle before the
            // list is edited.
            SetToggles(new List<Toggle>());

            for (int i = 0; i < count; ++i)
            {
                Toggle toggle = (Instantiate(_togglePrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<Toggle>();
                toggle.transform.SetParent(transform, false);

                toggles.Add(toggle);
            }

            SetToggles(toggles);
        }

        private void RemoveToggles(int count)
        {
            List<Toggle> toggles = Toggles;
            SetToggles(new List<Toggle>());

            for (int i = 0; i < count; ++i)
            {
                // Removes from the end: with 5 toggles and a target of 2, the toggles at indices 4
                // and 3 are destroyed.
                Toggle toggle = toggles[toggles.Count - 1];
                toggles.Remove(toggle);

                toggle.Destroy();
            }

            SetToggles(toggles);
        }
    }
}
