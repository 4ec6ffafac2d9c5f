/*
 * Shows one material that can be spent on a floors kick, either given from stock or bought for
 * gems, and forwards button clicks to the kick callback passed to Initialize. The generic floors
 * type is kept as a Type. UpdateItemsCount uses it to call FloorsManager.CanKick for that type
 * through reflection whenever stock changes.
 */
using System;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;



    public class FloorsMaterialItem : MonoBehaviour
    {
        [SerializeField] private ClickTipOnCollider clickTip;
        [SerializeField] private GameObject giveButtonGO;
        [SerializeField] private GameObject buyButtonGO;
        [SerializeField] private GameObject searchButtonGO;
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel countLabel;
        [SerializeField] private UILabel premiumCostLabel;
        [SerializeField] private UILabel giveButtonLabel;
        [SerializeField] private UILabel buyButtonLabel;
        [SerializeField] private UI2DSprite itemSprite;
        [SerializeField] private UIButton giveButton;

        private JsonData _kickItemInfo;
        private Type _floorsType;
        private int _sid;
        private int _price;
        /// <summary>
        /// Starts as an empty callback, so a click before Initialize does nothing.
        /// </summary>
        private Action<JsonData, Vector3> _kickAction = (info, position) => { };

        public void Initialize<FloorsType>(JsonData kickItemInfo, Action<JsonData, Vector3> kickAction) where FloorsType : FloorsPrototype
        {
            _floorsType = typeof(FloorsType);
            _kickItemInfo = kickItemInfo;
            // The material sid is the first key of "material".
            _sid = int.Parse(_kickItemInfo["material"].Keys.First());
            _kickAction = kickAction;

            // A "buy" value of "2" marks a gem-priced kick: the gem entry of the require
            // dictionary is the price, the count is hidden and no stock subscription is made.
            // Otherwise the price is the material amount, and stock updates refresh the give
            // button.
            if (_kickItemInfo["buy"].ToString() == "2")
            {
                var requireDictionary = FloorsManager
                    .GetRequireDictionary<FloorsType>(kickItemInfo);
                _price = requireDictionary[Sid.Gem];
                NGUITools.SetActive(buyButtonGO, true);
                NGUITools.SetActive(countLabel.gameObject, false);
                premiumCostLabel.text = _price.ToString();
            }
            else
            {
                _price = int.Parse(_kickItemInfo["material"][_sid.ToString()].ToString());
                NGUITools.SetActive(giveButtonGO, true);
                Stock.OnStockUpdate += UpdateItemsCount;
            }

            // The search button is shown only for materials that have a producer.
            searchButtonGO.SetActive(GameData.instance.materialsProductors.ContainsKey(_sid.ToString()));
            itemSprite.sprite2D = SpriteManager.instance.GetSprite(_sid.ToString());

            clickTip.Initialization(gameObject, _sid, true, true);
            SetLocales();
            UpdateItemsCount();
        }

        private void SetLocales()
        {
            // The title is the material title followed by " +" and the kick count.
            titleLabel.text = GameData.instance.jsonData["storage"][_sid.ToString()]["title"] + " +" + _kickItemInfo["kicks"];
            giveButtonLabel.text = Lang.localeDictionary["flash:1427966073897"];
            buyButtonLabel.text = Lang.localeDictionary["storage:580:text7"];
        }

        public void OnButtonClick()
        {
            SoundManager.Instance.PlaySingle("Click");
            _kickAction.Invoke(_kickItemInfo, transform.position);
        }

        private void UpdateItemsCount()
        {
            // Reflection is needed because only the Type is stored here; CanKick is invoked as a
            // static generic method with the kick info as its argument.
            var canKickMethod = typeof(FloorsManager).GetMethod("CanKick");
            var canKickGenericMethod = canKickMethod.MakeGenericMethod(_floorsType);
            var result = (bool) canKickGenericMethod.Invoke(null, new object[] {_kickItemInfo});
            giveButton.isEnabled = result;
            countLabel.text = "x" + Stock.instance.GetMaterialCount(_sid);
        }

        public void Search()
        {
            SoundManager.Instance.PlaySingle("Click");
            Helper.ItemDoubleHelp(_sid.ToString());
        }

        private void OnDestroy()
        {
            Stock.OnStockUpdate -= UpdateItemsCount;
        }
    }
