/*
 * Searches item titles in the shop window and opens the shop at the first match. Start waits 0.1 s
 * and then reads the shop's item list from the open ShopWindowNew. Search lowercases the input and
 * matches it against each item's storage title in GameData. Empty input opens the territory window
 * instead. Disabling the component clears the input field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SearchInShopModule : MonoBehaviour
    {
        [SerializeField]
        private UIInput inputField;
        private List<int> itemsInShop;

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(0.1f);
            GetShop();
        }

        /// <summary>
        /// If no ShopWindowNew is open, itemsInShop keeps its previous value.
        /// </summary>
        private void GetShop()
        {
            ShopWindowNew window = WindowManager.instance.GetWindow<ShopWindowNew>();
            if (!(bool) window)
                return;
            this.itemsInShop = window.GetShopItems();
        }

        private void OnDisable()
        {
            this.ClearField();
        }

        /// <summary>
        /// The label text is read, not the input value. If there are no matches, the method returns
        /// without doing anything; otherwise only the first matching sid, in shop order, is shown.
        /// </summary>
        public void Search()
        {
            string letters = this.inputField.label.text.ToLower();
            if (letters.Length < 1 || letters == string.Empty)
            {
                ShowWindow();
                return;
            }

            List<int> sidsWithMatch = GetSidsWithMatch(letters);
            if (sidsWithMatch.Count <= 0)
                return;
            ShowItemInShop(sidsWithMatch[0]);
        }

        /// <summary>
        /// Matching is a case-insensitive substring test; for example, "ore" matches both "Ore" and
        /// "Core".
        /// </summary>
        private List<int> GetSidsWithMatch(string searchLetters)
        {
            var itemsWithMatch = new List<int>();
            foreach (int key in this.itemsInShop)
            {
                if (GameData.instance.jsonData["storage"][key.ToString()]["title"].ToString().ToLower().Contains(searchLetters))
                    itemsWithMatch.Add(key);
            }

            return itemsWithMatch;
        }

        private void ShowWindow()
        {
            MainCameraController.instance.EnableDisableCamera(true);
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.Territory);
        }

        private void ShowItemInShop(int sid)
        {
            Helper.GoToShop(sid.ToString());
        }

        public void ClearField()
        {
            this.inputField.value = string.Empty;
            this.inputField.label.text = string.Empty;
            this.UpPanel();
        }

        /// <summary>
        /// Another entry point that runs the same search.
        /// </summary>
        public void Sub()
        {
            this.Search();
        }

        public void UpPanel()
        {
        }
    }
