/*
 * A serializable, named group of UI panels; the constructor makes sure the list is never null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UIPanelsList
    {
        [SerializeField]
        private string name;
        public List<UIPanel> UIPanels;

        public UIPanelsList()
        {
            this.UIPanels = new List<UIPanel>();
        }
    }
