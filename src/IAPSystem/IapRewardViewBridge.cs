/*
 * Connects purchases to game UI and saved state: it saves user data and closes action windows
 * before a buy, and plays drop animations for rewards. Both reward methods set the vip pref and
 * start a Treasures coroutine at a point above the main camera.
 */
using System.Collections.Generic;
using SaveManagerNamespace;
using UnityEngine;

namespace IAPSystem
{
    public static class IapRewardViewBridge
    {
        public static void OnAfterClickBuyBtn()
        {
            SaveManager.instance.SaveUserData(false);
            WindowManager.instance.CloseActionWindows();
        }

        public static void ShowDropReward(string iapName)
        {
            // Only coin or gem product names get a drop; these have the form count_kind, such as
            // "5_coins" from IapType.IapName.
            if (iapName.Contains("coins") == false && iapName.Contains("gems") == false)
            {
                return;
            }

            PrefsManager.SetObj(PrefsTypes.vip, 1);

            var position = Camera.main.gameObject.transform.position + new Vector3(0, 2);
            // z is zeroed, keeping the camera's x and y with y raised by 2.
            position.z = 0;
            var rewardId = iapName.Contains("_coins")
                ? 26
                : 27;

            // The text before the first underscore is the amount; int.Parse throws if it is not
            // numeric.
            var arr = iapName.Split('_');
            var money = int.Parse(arr[0]);

            // Amount tiers pick the window: under 5 gives 1, 5 to 9 gives 2, 10 to 19 gives 3, 20
            // to 49 gives 4, 50 to 99 gives 5, and 100 or more gives 6. For example, "20_gems"
            // gives window 4 and reward id 27.
            var rewardWindow = 1;
            if (money >= 5 && money < 10)
            {
                rewardWindow = 2;
            }
            else if (money >= 10 && money < 20)
            {
                rewardWindow = 3;
            }
            else if (money >= 20 && money < 50)
            {
                rewardWindow = 4;
            }
            else if (money >= 50 && money < 100)
            {
                rewardWindow = 5;
            }
            else if (money >= 100)
            {
                rewardWindow = 6;
            }

            Treasures.instance.StartCoroutine(Treasures.instance.BankWindowDrop(rewardWindow, rewardId, position));
        }

        public static void AfterRewardComplete(Dictionary<int, int> reward)
        {
            PrefsManager.SetObj(PrefsTypes.vip, 1);
            var position = Camera.main.gameObject.transform.position + new Vector3(0, 2);
            position.z = 0;
            Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(reward, position, true));
        }
    }
}
