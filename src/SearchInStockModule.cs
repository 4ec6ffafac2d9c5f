/*
 * Highlights stock items whose titles match the text typed in the search field. The stock snapshot
 * is refreshed when the module is enabled and on every Stock.OnStockUpdate event, and the
 * subscription is removed again on disable. Search chooses its matching rule by input length, and
 * opens the stock window when there is no input or no match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SearchInStockModule : MonoBehaviour
    {
        [SerializeField]
        private UIInput inputField;
        private Dictionary<int, int> itemsInStock;

        /// <summary>
        /// Subscribes after taking the first snapshot; OnDisable removes the handler, so enable and
        /// disable must stay paired.
        /// </summary>
        private void OnEnable()
        {
            this.GetStock();
            Stock.OnStockUpdate += this.GetStock;
        }

        /// <summary>
        /// The two flags are passed to FilterStock unchanged, and its result replaces the whole
        /// dictionary. Only its keys (sids) are used for searching.
        /// </summary>
        private void GetStock()
        {
            this.itemsInStock = Stock.instance.helper.FilterStock(true, false);
        }

        private void OnDisable()
        {
            this.ClearField();
            Stock.OnStockUpdate -= this.GetStock;
        }

        /// <summary>
        /// A single letter matches only titles that begin with it; two or more letters match
        /// anywhere in the title. For example, "w" finds "Wood" but not "Sawdust", while "aw" finds
        /// "Sawdust". If no StockWindow is open, nothing is highlighted.
        /// </summary>
        public void Search()
        {
            string letters = this.inputField.label.text.ToLower();
            if (letters.Length == 0 || letters == string.Empty)
            {
                SearchInStockModule.ShowWindow();
            }
            else if (letters.Length == 1)
            {
                if (GetSidsWithFirstChar(letters).Count <= 0)
                {
                    SearchInStockModule.ShowWindow();
                }
                else
                {
                    StockWindow window = WindowManager.instance.GetWindow<StockWindow>();
                    if (!(bool) window)
                        return;
                    foreach (int sid in GetSidsWithFirstChar(letters))
                        window.Highlight(sid, false);
                }
            }
            else if (GetSidsWithMatch(letters).Count <= 0)
            {
                SearchInStockModule.ShowWindow();
            }
            else
            {
                StockWindow window = WindowManager.instance.GetWindow<StockWindow>();
                if (!(bool) window)
                    return;
                foreach (int sid in GetSidsWithMatch(letters))
                    window.Highlight(sid, false);
            }
        }

        /// <summary>
        /// Compares the first character of each lowercased storage title with the first search
        /// letter.
        /// </summary>
        private List<int> GetSidsWithFirstChar(string searchLetters)
        {
            return this.itemsInStock.Keys.Where(item => GameData.instance.jsonData["storage"][item.ToString()]["title"].ToString().ToLower()[0] == searchLetters[0]).ToList();
        }

        /// <summary>
        /// Case-insensitive substring match against each stocked item's storage title.
        /// </summary>
        private List<int> GetSidsWithMatch(string searchLetters)
        {
            return this.itemsInStock.Keys.Where(item => GameData.instance.jsonData["storage"][item.ToString()]["title"].ToString().ToLower().Contains(searchLetters)).ToList();
        }

        /// <summary>
        /// Turns the main camera controller on and opens the stock simple window above other
        /// windows.
        /// </summary>
        private static void ShowWindow()
        {
            MainCameraController.instance.EnableDisableCamera(true);
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.Stock);
        }

        /// <summary>
        /// Clears both the input value and its label, because Search reads the label.
        /// </summary>
        public void ClearField()
        {
            this.inputField.value = string.Empty;
            this.inputField.label.text = string.Empty;
            this.UpPanel();
        }

        public void Sub()
        {
            this.Search();
        }

        public void UpPanel()
        {
        }
    }
