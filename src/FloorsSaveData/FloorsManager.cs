using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CustomLogger;
using LitJson;
using UnityEngine;
using DebugLogger = CustomLogger.DebugLogger;
using Object = UnityEngine.Object;


    /// <summary>
    /// Класс содержащий действия, которые относятся к работе с Floors-объектами, их прогрессом и сохранением.
    /// </summary>
    public static class FloorsManager
    {
        /// <summary>
        /// Кеширование сохранённых данных по всем Floors на сервере.
        /// </summary>
        private static FloorsSaveData.FloorsContainer _floorsData;


        /// <summary>
        /// Метод для загрузки сохранений по Floors на клиент.
        /// </summary>
        public static void LoadFloorsData()
        {
            GetLastFloorsSaveFromServer();
            _floorsData = ParseSaveData(SceneGameData.instance.UserJson.Keys.Contains("Floors") ? SceneGameData.instance.UserJson["Floors"] : null);
        }

        /// <summary>
        /// Метод для обработки заявки на кик/помощь другу для заданного объекта.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <param name="rewardDropPosition">Позиция спавна наград за кик</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        /// <returns>TRUE - кик осуществлён. FALSE - нет. (Нету ресурсов для кика или другая ошибка)</returns>
        public static bool TryMakeKick<FloorsType>(string worldName, int replaceID, JsonData kickData, Vector3 rewardDropPosition)
            where FloorsType : FloorsPrototype
        {
            var kickStatus = CanKick<FloorsType>(kickData);
            if (!kickStatus)
            {
                return false;
            }
            
            MakeKick<FloorsType>(replaceID, kickData, rewardDropPosition);
            if (WorldManager.instance.IsFriendWorld)
            {
                SendKickDataToServer<FloorsType>(worldName, replaceID, kickData);
            }

            return true;
        }

        /// <summary>
        /// Метод для завершения стадии Floors-объекта по заданным параметрам. 
        /// </summary>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <param name="stageData">Данные по стадии</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        /// <returns>TRUE - стадия завершена. FALSE - нет. (Прогресс ещё не завершён)</returns>
        public static bool TryFinishStage<FloorsType>(int replaceID, JsonData stageData) where FloorsType : FloorsPrototype
        {
            var kickStatus = CanFinishStage<FloorsType>(replaceID, stageData);
            if (!kickStatus)
            {
                return false;
            }

            FinishStage<FloorsType>(replaceID, stageData);
            return true;
        }

        /// <summary>
        /// Метод для осуществления кика Floors-объекта. 
        /// </summary>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <param name="rewardDropPosition">Позиция спавна наград за кик</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        private static void MakeKick<FloorsType>(int replaceID, JsonData kickData, Vector3 rewardDropPosition)
            where FloorsType : FloorsPrototype
        {
            var floorsUnit = GetFloorsByID(replaceID);
            if (floorsUnit == null)
            {
                return;
            }
            
            var materialsForKickStatus = TakeMaterialsForKick<FloorsType>(kickData);
            if (!materialsForKickStatus)
            {
                return;
            }

            var treasureName = GetKickTreasureName<FloorsType>(kickData);
            var bonusDictionary = Treasures.instance.Generate(treasureName, false, Treasures.TreasureType.SIMPLE);
            Stock.instance.AddAll(bonusDictionary);
            var rewardTreasure = UITreasure.CreateSpawner(rewardDropPosition);
            rewardTreasure.GenerateTreasure<UIDropItem>(bonusDictionary);
            var kickCount = GetKickCount<FloorsType>(kickData);
            ((FloorsPrototype)floorsUnit).AddProgress(kickCount);
        }

        /// <summary>
        /// Метод для завершения стадии объекта. 
        /// </summary>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <param name="stageData">Данные по кику объекта</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        private static void FinishStage<FloorsType>(int replaceID, JsonData stageData)
            where FloorsType : FloorsPrototype
        {
            var floorsUnit = GetFloorsByID(replaceID);
            if (floorsUnit == null)
            {
                return;
            }

            var treasureName = GetStageTreasureName<FloorsType>(stageData);
            ((FloorsPrototype)floorsUnit).UpgradeStage(treasureName);
        }
        
        /// <summary>
        /// Метод для проверки и списания ресурсов у игрока на кик Floors-объекта. 
        /// </summary>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        private static bool TakeMaterialsForKick<FloorsType>(JsonData kickData) where FloorsType : FloorsPrototype
        {
            var statData = new StatData
            {
                StatType = StatisticType.actions,
                Controller = typeof(FloorsType).ToString().ToLower(),
                Action = "kick"
            };

            var materialsDictionary = GetRequireDictionary<FloorsType>(kickData);
            
            var takeMaterialsStatus = Stock.instance.TakeAll(materialsDictionary, statData, false);
            if (!takeMaterialsStatus)
            {
                return false;
            }
            
            foreach (var materialPair in materialsDictionary)
            {
                QuestManager.instance.CheckAction(typeof(FloorsType).ToString(), "kick", materialPair.Key.ToString(), materialPair.Value);
            }

            return true;
        }

        /// <summary>
        /// Метод для проверки возможности кика Floors-объекта у игрока. 
        /// </summary>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        public static bool CanKick<FloorsType>(JsonData kickData) where FloorsType : FloorsPrototype
        {
            var materialsDictionary = GetRequireDictionary<FloorsType>(kickData);
            return !materialsDictionary.Any(itemPair => Stock.instance.GetMaterialCount(itemPair.Key) < itemPair.Value);
        }

        /// <summary>
        /// Метод для проверки возможности завершения стадии Floors-объекта.
        /// </summary>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <param name="stageData">Данные по стадии</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        public static bool CanFinishStage<FloorsType>(int replaceID, JsonData stageData) where FloorsType : FloorsPrototype
        {
            var floorsUnit = GetFloorsByID(replaceID);
            if (floorsUnit == null)
            {
                return false;
            }

            var maxProgressCount = GetMaxProgressCount<FloorsType>(stageData);
            return ((FloorsPrototype)floorsUnit).capacity >= maxProgressCount;
        }

        /// <summary>
        /// Метод для получения максимального уровня прогресса в Floors-объекте. 
        /// </summary>
        /// <param name="stageData">Данные по стадии</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        /// <returns></returns>
        private static int GetMaxProgressCount<FloorsType>(JsonData stageData) where FloorsType : FloorsPrototype
        {
            var switchCase = new Dictionary<Type, Func<int>>
            {
                { typeof(MFloors), () => int.Parse(stageData["c"].ToString()) }
            };
            
            return switchCase.ContainsKey(typeof(FloorsType)) 
                ? switchCase[typeof(FloorsType)]() 
                : SwitchCaseError<int>(typeof(FloorsType));
        }

        /// <summary>
        /// Метод для получения имени названия сокровища, выпадающего после завершения стадии Floors-объекта.
        /// </summary>
        /// <param name="stageData">Данные по стадии</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        /// <returns></returns>
        public static string GetStageTreasureName<FloorsType>(JsonData stageData) where FloorsType : FloorsPrototype
        {
            var switchCase = new Dictionary<Type, Func<string>>
            {
                { typeof(MFloors), () => stageData["t"].ToString() }
            };
            
            return switchCase.ContainsKey(typeof(FloorsType)) 
                ? switchCase[typeof(FloorsType)]() 
                : SwitchCaseError<string>(typeof(FloorsType));
        }

        /// <summary>
        /// Метод для получения имени названия сокровища, выпадающего за кик Floors-объекта. 
        /// </summary>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        private static string GetKickTreasureName<FloorsType>(JsonData kickData) where FloorsType : FloorsPrototype
        {
            var switchCase = new Dictionary<Type, Func<string>>
            {
                { typeof(MFloors), () => kickData["bonus"].ToString() }
            };
            
            return switchCase.ContainsKey(typeof(FloorsType)) 
                ? switchCase[typeof(FloorsType)]() 
                : SwitchCaseError<string>(typeof(FloorsType));
        }
        
        /// <summary>
        /// Метод для получения значения кличества кика в текущем кике.
        /// </summary>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        private static int GetKickCount<FloorsType>(JsonData kickData) where FloorsType : FloorsPrototype
        {
            var switchCase = new Dictionary<Type, Func<int>>
            {
                { typeof(MFloors), () => int.Parse(kickData["kicks"].ToString()) }
            };
            
            return switchCase.ContainsKey(typeof(FloorsType)) 
                ? switchCase[typeof(FloorsType)]() 
                : SwitchCaseError<int>(typeof(FloorsType));
        }

        /// <summary>
        /// Метод для получения необходимых ресурсов для действия.
        /// </summary>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        public static Dictionary<int, int> GetRequireDictionary<FloorsType>(JsonData kickData) where FloorsType : FloorsPrototype
        {
            return IsPremium<FloorsType>(kickData) 
                ? GetPremiumRequireItems<FloorsType>(kickData)
                : GetRequireItems<FloorsType>(kickData);
        }

        /// <summary>
        /// Метод для получения Премиум-статуса покупки.
        /// </summary>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        private static bool IsPremium<FloorsType>(JsonData kickData) where FloorsType : FloorsPrototype
        {
            var switchCase = new Dictionary<Type, Func<bool>>
            {
                { typeof(MFloors), () => kickData["buy"].ToString() == "2" }
            };
            
            return switchCase.ContainsKey(typeof(FloorsType)) 
                ? switchCase[typeof(FloorsType)]() 
                : SwitchCaseError<bool>(typeof(FloorsType));
        }
        
        /// <summary>
        /// Метод для получения данных по необходимым ресурсам для кика Floors-объекта.
        /// </summary>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        private static Dictionary<int, int> GetRequireItems<FloorsType>(JsonData kickData) where FloorsType : FloorsPrototype
        {
            var switchCase = new Dictionary<Type, Func<Dictionary<int, int>>>
            {
                {
                    typeof(MFloors),
                    () => kickData["material"].Keys.ToDictionary(int.Parse, sid => int.Parse(kickData["material"][sid].ToString()))
                }
            };

            return switchCase.ContainsKey(typeof(FloorsType)) 
                ? switchCase[typeof(FloorsType)]() 
                : SwitchCaseError<Dictionary<int, int>>(typeof(FloorsType));
        }

        /// <summary>
        /// Метод для получения данных по премиум ресурсам для кика Floors-объекта.
        /// </summary>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        private static Dictionary<int, int> GetPremiumRequireItems<FloorsType>(JsonData kickData) where FloorsType : FloorsPrototype
        {
            var switchCase = new Dictionary<Type, Func<List<string>>>
            {
                { typeof(MFloors), () => kickData["material"].Keys.ToList() }
            };
            
            var materialIds = switchCase.ContainsKey(typeof(FloorsType)) 
                ? switchCase[typeof(FloorsType)]() 
                : SwitchCaseError<List<string>>(typeof(FloorsType));

            var finalPrice = new Dictionary<int, int>();

            var gameDataFloors = GameData.instance.jsonData["storage"];

            foreach (var itemSid in materialIds)
            {
                if (gameDataFloors[itemSid].Keys.Contains("price") && gameDataFloors[itemSid]["price"] != null)
                {
                    foreach (var sid in gameDataFloors[itemSid]["price"].Keys)
                    {
                        int addNumber = int.Parse(gameDataFloors[itemSid]["price"][sid].ToString());
                        if (finalPrice.ContainsKey(int.Parse(sid)))
                        {
                            finalPrice[int.Parse(sid)] += addNumber;
                        }
                        else
                        {
                            finalPrice.Add(int.Parse(sid), addNumber);
                        }
                    }
                }
                else
                {
                    DebugLogger.Error(itemSid, "У объекта материала отсутствует цена. Его цена не будет добавлена.");
                }
            }

            return finalPrice;
        }

        /// <summary>
        /// Метод для получения типа сохранения, который используется под тот или иной Floors-объект.
        /// </summary>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        private static Type GetSaveDataType<FloorsType>() where FloorsType : FloorsPrototype
        {
            var switchCase = new Dictionary<Type, Func<Type>>
            {
                { typeof(MFloors), () => typeof(FloorsSaveData.MFloorsData) }
            };
            
            return switchCase.ContainsKey(typeof(FloorsType)) 
                ? switchCase[typeof(FloorsType)]() 
                : SwitchCaseError<Type>(typeof(FloorsType));
        }

        /// <summary>
        /// Метод для вывода ошибки при отсутствии типа в switch-case операторе.
        /// </summary>
        /// <param name="missingType">Тип</param>
        /// <typeparam name="TypeName">Тип возвращаемого значения</typeparam>
        private static TypeName SwitchCaseError<TypeName>(Type missingType)
        {
            DebugLogger.Error(missingType.Name, "Данный тип Floors отсутствует в switch-case. Нужно добавить этот тип.");
            return default;
        }

        /// <summary>
        /// Метод для получения Floors-объекта по ID.
        /// </summary>
        /// <param name="replaceID">ID Floors-объекта</param>
        private static Unit GetFloorsByID(int replaceID)
        {
            var floorsUnit = UnitsManager.instance.FindById(replaceID);
            if (!floorsUnit || !(floorsUnit is FloorsPrototype))
            {
                DebugLogger.Error(null, "Floors Unit не найден! ID искомого объекта: " + replaceID);
            }

            return floorsUnit;
        }

        /// <summary>
        /// Метод для отправки общего кика/помощи друга на сервер.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <param name="kickData">Данные по кику объекта</param>
        /// <typeparam name="FloorsType">Тип Floors-объекта</typeparam>
        private static void SendKickDataToServer<FloorsType>(string worldName, int replaceID, JsonData kickData)
            where FloorsType : FloorsPrototype
        {
            WindowManager.instance.AddWindowToQueue<WaitToLoadWindow>(WindowPriority.OverOtherWindows, null);
            var worldNameAlt = worldName == "398" ? "1" : worldName;
            var data = new Dictionary<string, string>
            {
                { "ctr", "floors" },
                { "act", "mfkick" },
                { "kickCount", GetKickCount<FloorsType>(kickData).ToString() },
                { "uID", FriendData.instance.friendId },
                { "fID", User.instance.userID },
                { "replaceID", replaceID.ToString() },
                { "wID", worldNameAlt }
            };
            
            var result = WebRequestPost.StartSocketWebRequest(data);
            SocialNetworking.instance.StartCoroutine(RequestCourutine(result, worldNameAlt));
        }

        /// <summary>
        /// Метод для обновления кеша данных по сервера.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        public static void UpdateFloorsSaveDataFromServer(string worldName, int replaceID, Action callback)
        {
            WindowManager.instance.AddWindowToQueue<WaitToLoadWindow>(WindowPriority.OverOtherWindows, null);
            var worldNameAlt = worldName == "398" ? "1" : worldName;
            var data = new Dictionary<string, string>
            {
                { "ctr", "floors" },
                { "act", "getfloorsdata" },
                { "uID", User.instance.userID },
                { "replaceID", replaceID.ToString() },
                { "wID", worldNameAlt }
            };

            var result = WebRequestPost.StartSocketWebRequest(data);
            SocialNetworking.instance.StartCoroutine(RequestCourutine(result, worldNameAlt, callback));
        }

        private static System.Collections.IEnumerator RequestCourutine(WebRequestResult result, string worldName, Action callback = null)
        {
            while (!result.finish)
            {
                yield return new WaitForSeconds(WebRequestPost.WAIT);
            }

            ParseAnswerData(result.resultString, worldName, callback);
            if (WaitToLoadWindow.instance)
                WaitToLoadWindow.instance.CloseWindow();
        }

        /// <summary>
        /// Метод для получения всех сохранений по кику Floors-объектов.
        /// </summary>
        private static void GetLastFloorsSaveFromServer()
        {
            var data = new Dictionary<string, string>
            {
                { "ctr", "floors" },
                { "act", "getallfloorsdata" },
                { "uID", User.instance.userID }
            };

            var actionData = new Dictionary<Action<string>, Dictionary<string, string>>
            {
                { MergeFloorsSaveFromServer, data }
            };
            
            SocialNetworking.instance.AddToPreSendRequest(actionData);
        }

        /// <summary>
        /// Метод для слияния локального памяти с сервера.
        /// </summary>
        /// <param name="resultString">Строка с сервера со всеми сохранениями</param>
        private static void MergeFloorsSaveFromServer(string resultString)
        {
            ParseAnswerData(resultString);
        }

        /// <summary>
        /// Метод для обработки ответа сервера
        /// </summary>
        /// <param name="resultString">Строка с данными от сервера</param>
        /// <param name="worldName">Имя мира, для которого искать данные. Укажите null, если ищете сохранения по всем мирам.</param>
        /// <param name="callback">Функция, выполняющаяся по окончанию работы метода.</param>
        private static void ParseAnswerData(string resultString, string worldName = null, Action callback = null)
        {
            var resultJson = JsonMapper.ToObject(resultString);

            if (!resultJson.Keys.Contains("error"))
            {
                return;
            }
            
            var errorId = resultJson["error"].ToString();

            switch (errorId)
            {
                case "0":
                {
                    if (resultJson.Keys.Contains("data"))
                    {
                        ParseDataFromServer(resultJson["data"]["result"], worldName);
                    }

                    break;
                }
                case "9":
                case "59":
                {
                    // В сохранениях нету Floors с данным ID.
                    DebugLogger.Log(null, "В сохранениях по данному ID этого Floors не найдено!");
                    break;
                }
                case "79":
                {
                    DebugLogger.Log(null, "Сохранение по Floors не найдено!");
                    break;
                }
                default:
                {
                    DebugLogger.Error(errorId, "Ошибка сервера при попытке записать кик другу: " + errorId);
                    break;
                }
            }

            callback?.Invoke();
        }

        /// <summary>
        /// Метод для обработки данных с сервера по всем Floors.
        /// </summary>
        /// <param name="resultData">Json с сервера</param>
        /// <param name="worldName">Имя мира, для которого искать данные. Укажите null, если ищете сохранения по всем мирам.</param>
        private static void ParseDataFromServer(JsonData resultData, string worldName = null)
        {
            if (resultData.Keys.Contains("Floors"))
            {
                if (!resultData["Floors"].Keys.Contains("floorsData"))
                {
                    return;
                }

                var saveFloors = resultData["Floors"]["floorsData"];
                foreach (var worldId in saveFloors.Keys)
                {
                    AddNewFloorsDataToSave(saveFloors[worldId], worldId);
                }
            }
            else
            {
                AddNewFloorsDataToSave(resultData, worldName);
            }
        }

        /// <summary>
        /// Метод для добавления в сохранение с клиента новых данных по Floors-объекту с сервера.
        /// </summary>
        /// <param name="floorsData">Данные с сервера</param>
        /// <param name="worldName">ID мира, в котором ведётся работа</param>
        private static void AddNewFloorsDataToSave(JsonData floorsData, string worldName)
        {
            if (string.IsNullOrEmpty(floorsData.ToString()) || !floorsData.Keys.Contains("type"))
                return;
            var dataType = Type.GetType(floorsData["type"].ToString());

            if (dataType == null)
            {
                return;
            }
            
            var objectType = Type.GetType(dataType.Name);
            
            if (objectType == null)
            {
                return;
            }
            
            int replaceID = int.Parse(floorsData["replaceID"].ToString());
            var friendsKicks = floorsData["friendsKicks"].Keys.ToDictionary(
                    friendID => friendID, 
                    friendID => int.Parse(floorsData["friendsKicks"][friendID].ToString())
                    );
            
            var genericMethod = typeof(FloorsManager).GetMethod("MergeFriendsKicksData");
            var genericMergeMethod = genericMethod.MakeGenericMethod(objectType);
            genericMergeMethod.Invoke(null, new object[] { worldName, replaceID, friendsKicks });
        }
        

        /// <summary>
        /// Метод для обновления кеша Floors с сервера.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <param name="friendsKicks">Данные по кику от друзей</param>
        /// <typeparam name="FloorsType">Тип Floors объекта</typeparam>
        public static void MergeFriendsKicksData<FloorsType>(string worldName, int replaceID, Dictionary<string, int> friendsKicks) 
            where FloorsType : FloorsPrototype
        {
            var floorsData = GetSaveDataByUnitType<FloorsType>(worldName, replaceID);
            if (floorsData == null)
            {
                var updateMethod = typeof(FloorsSaveData.FloorsContainer).GetMethod("UpdateFloorsData");
                updateMethod.MakeGenericMethod(GetSaveDataType<FloorsType>()).Invoke(_floorsData, new object[] { worldName, replaceID, new Dictionary<string, int>(), null });
                floorsData = GetSaveDataByUnitType<FloorsType>(worldName, replaceID);
            }
            
            var prevProgress = floorsData.friendsKicks.Values.Sum();
            foreach (var friendsKick in friendsKicks.Keys)
            {
                if (floorsData.friendsKicks.ContainsKey(friendsKick))
                {
                    floorsData.friendsKicks[friendsKick] += friendsKicks[friendsKick];
                }
                else
                {
                    floorsData.friendsKicks.Add(friendsKick, friendsKicks[friendsKick]);
                }
            }
            var newOverallProgress = floorsData.friendsKicks.Values.Sum();
            var progressDifference = newOverallProgress - prevProgress;

            if (progressDifference > 0)
            {
                UpdateUnitKicks(worldName, replaceID, progressDifference);
            }
        }

        private static void UpdateUnitKicks(string worldName, int replaceID, int kicksDifference)
        {
            if (worldName != WorldManager.GetCurrentWorldName())
            {
                DebugLogger.Error(null, "Имя указанного мира не соответствует текущему! Нарушена логика работы менеджера!");
                return;
            }
            var floorsUnit = UnitsManager.instance.FindById(replaceID);
            if (floorsUnit == null)
            {
                DebugLogger.Error(null, "На карте нету Floors с replaceID: " + replaceID + "!");
                return;
            }

            floorsUnit.capacity += kicksDifference;
            WorldManager.instance.UpdateUnit(worldName, floorsUnit);
        }

        /// <summary>
        /// Метод для получения данных по индексу из библиотеки сохранений.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <typeparam name="FloorsDataType">Тип данных внутри Floors объекта</typeparam>
        public static FloorsDataType GetFloorsSaveData<FloorsDataType>(string worldName, int replaceID) 
            where FloorsDataType : FloorsSaveData.FloorsDataPrototype
        {
            return _floorsData.GetFloorsData<FloorsDataType>(worldName, replaceID) as FloorsDataType;
        }

        private static FloorsSaveData.FloorsDataPrototype GetSaveDataByUnitType<FloorsType>(string worldName, int replaceID)
            where FloorsType : FloorsPrototype
        {
            var dataType = GetSaveDataType<FloorsType>();
            var genericMethod = typeof(FloorsManager).GetMethod("GetFloorsSaveData");
            var genericGetMethod = genericMethod.MakeGenericMethod(dataType);
            var floorsData = (FloorsSaveData.FloorsDataPrototype) genericGetMethod.Invoke(null, new object[] { worldName, replaceID });
            return floorsData;
        }

        /// <summary>
        /// Метод для получения всех сохранений.
        /// </summary>
        public static FloorsSaveData.FloorsContainer GetAllFloorsData()
        {
            return _floorsData;
        }

        /// <summary>
        /// Метод для получения списка друзей, которые помогли систематизировать Floors-объект.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <typeparam name="FloorsDataType">Тип данных внутри Floors объекта</typeparam>
        public static List<string> GetHelpedFriendsList<FloorsDataType>(string worldName, int replaceID) 
            where FloorsDataType : FloorsSaveData.FloorsDataPrototype
        {
            return _floorsData.GetHelpedFriendsList<FloorsDataType>(worldName, replaceID);
        }

        /// <summary>
        /// Метод для удаления Floors-объекта из сохранений.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        public static void DeleteFloorsData(string worldName, int replaceID)
        {
            _floorsData.DeleteFloorsData(worldName, replaceID);
        }

        /// <summary>
        /// Метод для парсинга данных с сервера по Floors-объектам в удобный для клиент вид.
        /// </summary>
        /// <param name="floorsContainer">Данные сервера по Floors-объектам</param>
        private static FloorsSaveData.FloorsContainer ParseSaveData(JsonData floorsContainer)
        {
            var floorsData = new Dictionary<string, List<FloorsSaveData.FloorsDataPrototype>>();
            
            if (floorsContainer == null)
            {
                return new FloorsSaveData.FloorsContainer(floorsData);
            }
            
            var saveFloors = floorsContainer["floorsData"];
            foreach (var worldId in saveFloors.Keys)
            {
                var saveFloorsData = saveFloors[worldId];
                List<FloorsSaveData.FloorsDataPrototype> saveFloorsDataObjects = new List<FloorsSaveData.FloorsDataPrototype>();
                for (int floorsNumber = 0; floorsNumber < saveFloorsData.Count; floorsNumber++)
                {
                    var dataType = Type.GetType(saveFloorsData[floorsNumber]["type"].ToString());
                    if (dataType == null)
                    {
                        DebugLogger.Error(null, "Тип объекта отсутствует в сохранении. Нужно перепроверить работу менеджера и корректность сохранений!");
                        continue;
                    }

                    var replaceID = int.Parse(saveFloorsData[floorsNumber]["replaceID"].ToString());
                    var friendsKicks = saveFloorsData[floorsNumber]["friendsKicks"].Keys.ToDictionary(
                        friendID => friendID, 
                        friendID => int.Parse(saveFloorsData[floorsNumber]["friendsKicks"][friendID].ToString())
                        );

                    if (saveFloorsData[floorsNumber].Keys.Contains("additionalData"))
                    {
                        var additionalData = saveFloorsData[floorsNumber]["additionalData"];
                        saveFloorsDataObjects.Add(
                            (FloorsSaveData.FloorsDataPrototype) Activator.CreateInstance(dataType, replaceID, friendsKicks, additionalData)
                        );
                    }
                    else
                    {
                        saveFloorsDataObjects.Add(
                            (FloorsSaveData.FloorsDataPrototype) Activator.CreateInstance(dataType, replaceID, friendsKicks)
                        );
                    }
                }
            
                floorsData.Add(worldId, saveFloorsDataObjects);
            }

            return new FloorsSaveData.FloorsContainer(floorsData);
        }
    }


namespace FloorsSaveData
{
    

    public class FloorsContainer
    {
        public readonly Dictionary<string, List<FloorsDataPrototype>> floorsData;
        
        public FloorsContainer(Dictionary<string, List<FloorsDataPrototype>> newFloorsData)
        {
            this.floorsData = newFloorsData;
        }
        
        /// <summary>
        /// Метод для получения данных по индексу из библиотеки сохранений.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <typeparam name="FloorsDataType">Тип данных внутри Floors объекта</typeparam>
        public FloorsDataPrototype GetFloorsData<FloorsDataType>(string worldName, int replaceID) 
            where FloorsDataType : FloorsDataPrototype
        {
            if (!floorsData.ContainsKey(worldName))
            {
                UpdateFloorsData<FloorsDataType>(worldName, replaceID, new Dictionary<string, int>());
            }

            return floorsData[worldName].FirstOrDefault(data => data.replaceID == replaceID);
        }

        /// <summary>
        /// Метод для получения списка друзей, которые помогли систематизировать Floors-объект.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <typeparam name="FloorsDataType">Тип данных внутри Floors объекта</typeparam>
        public List<string> GetHelpedFriendsList<FloorsDataType>(string worldName, int replaceID)
            where FloorsDataType : FloorsDataPrototype
        {
            var floorsData = GetFloorsData<FloorsDataType>(worldName, replaceID);
            return floorsData == null ? new List<string>() : floorsData.friendsKicks.Keys.ToList();
        }

        /// <summary>
        /// Метод для обновления данных по Floors-объекту.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        /// <param name="friendsKicks">Данные по кику от друзей</param>
        /// <param name="additionalData">Дополнительные данные типа Object</param>
        /// <typeparam name="FloorsDataType">Тип данных внутри Floors объекта</typeparam>
        public void UpdateFloorsData<FloorsDataType>(string worldName, int replaceID, Dictionary<string, int> friendsKicks, object additionalData = null) 
            where FloorsDataType : FloorsDataPrototype
        {
            if (!floorsData.ContainsKey(worldName))
            {
                floorsData.Add(worldName, new List<FloorsDataPrototype>());
            }

            if (floorsData[worldName].Any(data => data.replaceID == replaceID))
            {
                floorsData[worldName].First(data => data.replaceID == replaceID).UpdateData(friendsKicks, additionalData);
            }
            else
            {
                var isAdditionalData = typeof(FloorsDataType).GetMember("additionalData").Length > 0;
                if (isAdditionalData)
                {
                    floorsData[worldName].Add((FloorsDataType) Activator.CreateInstance(typeof(FloorsDataType), replaceID, friendsKicks, additionalData));
                }
                else
                {
                    floorsData[worldName].Add((FloorsDataType) Activator.CreateInstance(typeof(FloorsDataType), replaceID, friendsKicks));    
                }
            }
        }

        /// <summary>
        /// Метод для удаления Floors-объекта из сохранений.
        /// </summary>
        /// <param name="worldName">ID вашего мира</param>
        /// <param name="replaceID">ID объекта на сцене мира</param>
        public void DeleteFloorsData(string worldName, int replaceID)
        {
            if (!floorsData.ContainsKey(worldName))
            {
                DebugLogger.Error(worldName, "Нет такого мира в сохранениях!");
                return;
            }

            var deletingFloorsPrototype = floorsData[worldName].FirstOrDefault(floorsPrototype => floorsPrototype.replaceID == replaceID);
            if (deletingFloorsPrototype == null)
            {
                DebugLogger.Error(replaceID, "Данного Floors нету в сохранениях '" + worldName + "' мира! Что ты пытаешься удалить?");
                return;
            }

            floorsData[worldName].Remove(deletingFloorsPrototype);
        }
    }

    public abstract class FloorsDataPrototype
    {
        public Type type;
        public int replaceID;
        public Dictionary<string, int> friendsKicks;
        
        protected FloorsDataPrototype() {}
        
        public virtual void UpdateData(Dictionary<string, int> newFriendsKicks, object additionalData = null)
        {
            friendsKicks = newFriendsKicks;
        }

        public virtual void AddFriendKick(string friendID, int kicksCount)
        {
            if (friendsKicks.ContainsKey(friendID))
            {
                friendsKicks[friendID] += kicksCount;
            }
            else
            {
                friendsKicks.Add(friendID, kicksCount);
            }
        }
    }
    
    public class FloorsData : FloorsDataPrototype
    {
        public FloorsData(int replaceID, Dictionary<string, int> friendsKicks)
        {
            type = typeof(FloorsData);
            this.replaceID = replaceID;
            this.friendsKicks = friendsKicks;
        }
    }

    public class MFloorsData : FloorsDataPrototype
    {
        public MFloorsData(int replaceID, Dictionary<string, int> friendsKicks)
        {
            type = typeof(MFloorsData);
            this.replaceID = replaceID;
            this.friendsKicks = friendsKicks;
        }
    }

    public class TFloorsData : FloorsDataPrototype
    {
        public object additionalData;
        
        public TFloorsData(int replaceID, Dictionary<string, int> friendsKicks, object additionalData)
        {
            type = typeof(TFloorsData);
            this.replaceID = replaceID;
            this.friendsKicks = friendsKicks;
            this.additionalData = additionalData;
        }
        
        public override void UpdateData(Dictionary<string, int> newFriendsKicks, object newAdditionalData = null)
        {
            base.UpdateData(newFriendsKicks);
            this.additionalData = newAdditionalData;
        }
        

        public Dictionary<int, int> GetProgressDictionary()
        {
            var jsonData = this.additionalData as JsonData;
            if (jsonData != null && jsonData.IsObject)
            {
                return jsonData.Keys.ToDictionary(int.Parse, key => int.Parse(jsonData[key].ToString()));
            }

            return this.additionalData as Dictionary<int, int>;
        }
    }
}
