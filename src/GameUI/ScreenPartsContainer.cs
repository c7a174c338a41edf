/*
 * Gathers every BaseUIScreenPart below this object, inactive ones included, once at Awake, and
 * switches them all off at Start. Get returns the first part in hierarchy order that is of type T,
 * or whose name contains the given text (e.g. Shop matches ShopHeader), and null when none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace GameUI
{
    public class ScreenPartsContainer : MonoBehaviour
    {
        private List<BaseUIScreenPart> ChildParts;

        void Awake()
        {
            ChildParts = new List<BaseUIScreenPart>(GetComponentsInChildren<BaseUIScreenPart>(true));
        }

        void Start()
        {
            ChildParts.ForEach((BaseUIScreenPart ch) => { ch.gameObject.SetActive(false); });
        }

        void OnDestroy()
        {
            ChildParts.Clear();
            ChildParts = null;
        }

        public T Get<T>() where T: BaseUIScreenPart
        {
            T result = ChildParts.Find((BaseUIScreenPart part) => { return part is T; }) as T;
            return result;
        }

        public BaseUIScreenPart Get(string name)
        {
            BaseUIScreenPart result = ChildParts.Find((BaseUIScreenPart part) => { return part.name.Contains(name); });
            return result;
        }
    }
}
