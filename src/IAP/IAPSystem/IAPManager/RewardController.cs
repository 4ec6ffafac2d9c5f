/*
 * Turns purchase answers into granted materials. GetReward parses a server answer and, for each
 * order, reads its purchase data, decodes the developer payload into an OrderData, grants the
 * reward and records a ConsumeData, which GetRewardList then returns. GiveReward sums the material
 * counts found at the order's path in the game data, plus the extra node when the order has a
 * bonus, adds them to the stock and then tells the reward view and the sales manager.
 */
using System.Collections.Generic;
using CustomLogger;
using IAP.IAPSystem.IAPBridge;
using IAP.IAPSystem.IAPBridge.NetworkBridge;
using IAPSystem;
using LitJson;
using Newtonsoft.Json;

namespace IAP.IAPSystem.IAPManager
{
    public class RewardController : IRewardController
    {
        private readonly List<ConsumeData> _rewardList = new List<ConsumeData>();

        public void GetReward(string s)
        {
            // Clearing first leaves only the orders of the latest answer in the list.
            _rewardList.Clear();
            // The answer must hold data.result as an array whose entries each have a PurchaseData
            // field.
            var orders = JsonMapper.ToObject(s)["data"]["result"];
            for (var i = 0; i < orders.Count; i++)
            {
                var purchaseData = new PurchaseData(orders[i]["PurchaseData"]);
                var orderData = JsonConvert.DeserializeObject<OrderData>(purchaseData.DeveloperPayload);
                GiveReward(orderData, purchaseData.ProductId);
                _rewardList.Add(new ConsumeData(orderData, purchaseData));
            }
        }

        public IEnumerable<ConsumeData> GetRewardList()
        {
            return _rewardList;
        }

        public void GetRewardFromEditor(IapItem item)
        {
            DebugLogger.Log(this, "No store answer for " + item.CurType.IapName + ": nothing granted");
        }

        public static void GiveReward(OrderData order, string productId)
        {
            var reward = new Dictionary<int, int>();
            AddReward(reward, IapFactory.GetPath(order.type, order.pos, order.subpos));
            // A bonus value of 1 adds the counts under the order's sid path followed by "/extra".
            if (order.bonus == 1)
            {
                AddReward(reward, IapFactory.GetSidPath(order.type, order.pos) + "/extra");
            }

            Stock.instance.AddAll(reward);
            IapRewardViewBridge.AfterRewardComplete(reward);
            SalesManagerBridge.IapBuyComplete(order.pos, productId, order);
        }

        private static void AddReward(Dictionary<int, int> reward, string path)
        {
            // Walks the slash-separated path from the game data root: a numeric key indexes an
            // array and any other key looks up an object member. A missing step sets node to null,
            // and it stays null for the rest of the walk; "a/2/b" reaches root["a"][2]["b"].
            JsonData node = GameData.instance.jsonData;
            foreach (var key in path.Split('/'))
            {
                int index;
                if (node != null && node.IsArray)
                    node = int.TryParse(key, out index) && index < node.Count ? node[index] : null;
                else
                    node = node != null && node.IsObject && node.Keys.Contains(key) ? node[key] : null;
            }

            if (node == null || !node.IsObject)
            {
                DebugLogger.Log(null, "No reward at " + path);
                return;
            }

            // Each key is a material id and each value a count; counts already present for an id
            // are added to, so 5 from the main node and 3 from extra give 8.
            foreach (string sid in node.Keys)
            {
                var id = int.Parse(sid);
                int count;
                reward.TryGetValue(id, out count);
                reward[id] = count + int.Parse(node[sid].ToString());
            }
        }
    }
}
