/*
 * Turns a quest or mission hint into an on-screen action: finding and picking a unit on the
 * island, moving to a zone, or queueing a shop, stock, ship, travel, pet or other window.
 * HelpSwitcher is the entry point and dispatches on a numeric find code and an event string to
 * helpers such as checkZoneEvent, checkShipHelp and findTerritory. Most of these end in UnitHelp,
 * ZoneHelp, TerritoryHelp or a queued window. UnitHelp gathers candidate sids and tries an open
 * resource first, then FindUnitFromHelp, then stock or shop fallbacks. ChooseUnitBySids is a
 * separate search driven by criteria. The only instance state is shopItemSid, which OpenShopWindow
 * and GoToShopEvent share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SearchUnit
{
    public class SearchUnitModule
    {
        /// <summary>
        /// Created once in the static constructor and exposed through Instance; the private
        /// constructor prevents any other instance.
        /// </summary>
        private static readonly SearchUnitModule instance;
        /// <summary>
        /// Name of the scene object that TerritoryHelp marks as the picked unit when it queues the
        /// travel window.
        /// </summary>
        public const string PORT_NAME = "Cromlech";
        /// <summary>
        /// Sid remembered by OpenShopWindow so that GoToShopEvent, which takes no arguments, can
        /// pass it to GoToShop after the simple window closes.
        /// </summary>
        private string shopItemSid;

        static SearchUnitModule()
        {
            instance = new SearchUnitModule();
        }

        private SearchUnitModule()
        {
        }

        public static SearchUnitModule Instance => instance;

        /// <summary>
        /// Criteria tested by CheckUnit. NULL and any unlisted value never match, and UNFINISHED
        /// matches every unit that is not initializing.
        /// </summary>
        public enum findUnitEnum
        {
            NULL,
            FREE,
            COLLECTED,
            BUSY,
            BLOCKED,
            UNFINISHED,
            UNIT_LVL_NOT_ZERO,
            UNIT_LVL_ZERO,
        }

        /// <summary>
        /// Returns false only for units still in the Initializing state, so CheckUnit rejects them
        /// under every criterion before its switch runs.
        /// </summary>
        private bool CheckForErrors(Unit unit)
        {
            if (unit.unitState == Unit.UnitState.Initializing)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests one unit against one criterion. rep is the unit's Replace component supplied by
        /// the caller, while FREE reads unit.replace through CheckForFree instead.
        /// UNIT_LVL_NOT_ZERO compares against openProductLevel: a unit at level 2 with
        /// openProductLevel 1 passes, and one at level 0 with openProductLevel 1 fails.
        /// </summary>
        private bool CheckUnit(Unit unit, Replace rep, findUnitEnum sid, string targetSid = "")
        {
            if (!CheckForErrors(unit))
            {
                return false;
            }

            switch (sid)
            {
                case findUnitEnum.FREE:
                    return CheckForFree(unit);
                case findUnitEnum.COLLECTED:
                    return unit.unitState == Unit.UnitState.NeedCollect && !rep.isBlocked;
                case findUnitEnum.BUSY:
                    return unit.unitState == Unit.UnitState.Product && !rep.isBlocked;
                case findUnitEnum.BLOCKED:
                    return rep.isBlocked;
                case findUnitEnum.UNIT_LVL_NOT_ZERO:
                    return unit.unitLevel >= unit.openProductLevel;
                case findUnitEnum.UNIT_LVL_ZERO:
                    return unit.unitLevel == 0;
                case findUnitEnum.UNFINISHED:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A unit is free when its state is None and its placement is not blocked.
        /// </summary>
        private static bool CheckForFree(Unit unit)
        {
            bool result = unit.unitState == Unit.UnitState.None && !unit.replace.isBlocked;

            return result;
        }

        /// <summary>
        /// Scans every unit with the given sid and returns the first one that has a Replace
        /// component and passes arg. When addArg is non-empty, that unit must also pass every
        /// criterion in addArg. Example: arg COLLECTED with addArg {UNIT_LVL_NOT_ZERO} returns an
        /// unblocked unit in NeedCollect whose level has reached its openProductLevel. Returns null
        /// when nothing matches or the manager returns null.
        /// </summary>
        private Unit UniversalFindUnit(int sid, findUnitEnum arg, findUnitEnum[] addArg, string targetSid = "")
        {
            List<Unit> units = UnitsManager.instance.FindAllBySid(sid);

            if (units == null)
            {
                return null;
            }

            foreach (Unit unit in units)
            {
                Replace rep = unit.GetComponent<Replace>();
                // Units without a Replace component are skipped whatever the criteria, because
                // CheckUnit dereferences rep for several of them.
                if (!rep)
                {
                    continue;
                }

                bool result = CheckUnit(unit, rep, arg, targetSid);

                if (addArg != null && addArg.Length > 0)
                {
                    // The extra criteria are checked only after the primary one passes. The loop
                    // stops at the first extra criterion that fails, which leaves result false.
                    if (!result)
                    {
                        continue;
                    }

                    for (int i = 0; i < addArg.Length; i++)
                    {
                        result = CheckUnit(unit, rep, addArg[i], targetSid);
                        if (!result)
                        {
                            break;
                        }
                    }

                    if (result)
                    {
                        return unit;
                    }
                }
                else
                {
                    if (result)
                    {
                        return unit;
                    }
                }
            }

            return null;
        }

        private Unit StartCycle(List<int> sids, findUnitEnum arg, findUnitEnum[] addArg, string targetSid = "")
        {
            // Select is lazy, so FirstOrDefault stops at the first sid that yields a unit and
            // never queries the remaining sids. The predicate relies on Unit's implicit bool
            // conversion to skip null results. Returns null when no sid matches.
            return sids.Select(sid => UniversalFindUnit(sid, arg, addArg, targetSid)).FirstOrDefault(unit => unit);
        }

        /// <summary>
        /// One step of a priority list for ChooseUnitBySids. It holds a primary criterion, optional
        /// extra criteria that must all pass too, and an optional callback that receives the found
        /// unit's sid.
        /// </summary>
        public class findUnitArg
        {
            public findUnitEnum argEnum;
            public findUnitEnum[] addArg;
            public argDelegate del;

            /// <summary>
            /// Produces text such as "argEnum:FREE del:null". addArg is left out, and a delegate
            /// that is set appends its type name through its default ToString.
            /// </summary>
            public override string ToString()
            {
                string res = "argEnum:" + argEnum;
                if (del != null)
                {
                    res += " del:" + del;
                }
                else
                {
                    res += " del:null";
                }

                return res;
            }
        }

        public delegate void argDelegate(string sid = "");

        /// <summary>
        /// Outcome of a help search: the found unit or null, plus whether a findUnitArg callback
        /// already handled it, which UnitHelp checks so it can stop early.
        /// </summary>
        public class UnitSearchResult
        {
            public Unit unit;
            public bool delegateCalled;

            public UnitSearchResult()
            {
                unit = null;
                delegateCalled = false;
            }
        }

        /// <summary>
        /// Tries each findUnitArg in order across all sids and returns at the first hit, calling
        /// that arg's delegate with the unit's sid first. delegateCalled is true only if the arg
        /// that produced the hit had a delegate. If no arg matches, falls back to whatever
        /// FindBySid returns for sids[0] with delegateCalled false, so sids must not be empty.
        /// </summary>
        public UnitSearchResult ChooseUnitBySids(List<int> sids, findUnitArg[] args, string targetSid = "")
        {
            UnitSearchResult ret = new UnitSearchResult();
            Unit resultUnit;

            foreach (findUnitArg arg in args)
            {
                resultUnit = StartCycle(sids, arg.argEnum, arg.addArg, targetSid);
                if (resultUnit && arg.del != null)
                {
                    string sid = resultUnit.sid;

                    arg.del(sid);
                    ret.delegateCalled = true;
                }

                if (!resultUnit)
                {
                    continue;
                }

                ret.unit = resultUnit;

                return ret;
            }

            resultUnit = UnitsManager.instance.FindBySid(sids[0], false, false);
            ret.unit = resultUnit;

            return ret;
        }

        /// <summary>
        /// Picks the first sid whose unit exists and hands the actual search to that unit:
        /// FieldTile units use NewFindUnit with helpParam, and others use FindUnit. Only one unit
        /// is ever asked, because the loop returns on its first iteration that is not skipped.
        /// needCollect and targetSid are passed through unchanged.
        /// </summary>
        public UnitSearchResult FindUnitFromHelp(List<int> sids, bool needCollect = false, string matSid = "",
            string targetSid = "", OnHelpParameterNew helpParam = null)
        {
            // Any list containing 3250 is passed to the camera's FoundLantern instead of being
            // searched, and an empty result is returned.
            if (sids.Contains(3250))
            {
                Camera.main.GetComponent<CameraControl>().FoundLantern(sids);
                return new UnitSearchResult {delegateCalled = false, unit = null};
            }

            UnitSearchResult ret;
            // FindBySid is called lazily, one sid at a time, and only until a usable unit is
            // reached.
            foreach (Unit unit in sids.Select(unitSid => UnitsManager.instance.FindBySid(unitSid))
                .Where(tempUnit => tempUnit != null))
            {
                SingleDecor singleDecot = unit.GetComponent<SingleDecor>();

                // A SingleDecor below its openProductLevel narrows the search to its own sid. One
                // already at or above that level is skipped, and the next sid's unit is tried.
                if (singleDecot != null)
                {
                    if (singleDecot.unitLevel < singleDecot.openProductLevel)
                    {
                        // Reassigning sids does not disturb the running enumeration, which holds
                        // the original list; it only changes what is passed to the unit's search.
                        sids = new List<int>() {int.Parse(singleDecot.sid)};
                    }
                    else
                    {
                        continue;
                    }
                }

                // The as-cast yields null for units that are not a FieldTile, and the implicit
                // bool conversion treats that as false.
                if (unit as FieldTile)
                {
                    ret = unit.NewFindUnit(sids, needCollect, targetSid, helpParam);
                }
                else
                {
                    ret = unit.FindUnit(sids, needCollect, targetSid);
                }

                return ret;
            }

            return new UnitSearchResult {delegateCalled = false, unit = null};
        }

        /// <summary>
        /// Opens the shop-type simple window for sid, which must parse as an integer. If the
        /// storage entry for sid is marked visible ("1"), GoToShopEvent is subscribed, so closing
        /// the simple window goes on to the shop for the remembered shopItemSid.
        /// </summary>
        public void OpenShopWindow(string sid = "")
        {
            shopItemSid = sid;
            WindowManager.instance.helper.OpenSimpleWindow(int.Parse(sid), WindowPriority.Normal, null,
                SimpleWindowType.Shop);

            if (!string.IsNullOrEmpty(shopItemSid))
            {
                string visible = GameData.instance.jsonData["storage"][shopItemSid]["visible"].ToString();

                if (visible == "1")
                {
                    SimpleWindow.CloseSimpleEvent += GoToShopEvent;
                }
            }
        }

        public void GoToShopEvent()
        {
            GoToShop(shopItemSid);
        }

        /// <summary>
        /// Unsubscribing here makes the close handler fire once, whether GoToShop runs from the
        /// event or is called directly. Removing a handler that was never added has no effect.
        /// </summary>
        public void GoToShop(string sid = "")
        {
            Helper.GoToShop(sid);
            SimpleWindow.CloseSimpleEvent -= GoToShopEvent;
        }

        /// <summary>
        /// Two sids take a special route when their material is not in stock. For 3480, the 3380
        /// unit is helped if present, and otherwise nothing happens. For 3545, the 3544 unit is
        /// helped, or the shop opens for 3544 if that unit is missing. Every other case, including
        /// those two sids when the material is in stock, goes to HelpShip for "load" or "unload"
        /// and to HelpStock for any other event.
        /// </summary>
        private static void checkShipHelp(IMissionItem item, string eventStr)
        {
            if (item.GetSid() == 3480)
            {
                if (!Stock.instance.CheckMaterial(3480))
                {
                    Unit conundrumBox = UnitsManager.instance.FindBySid(3380, false, false);
                    if (conundrumBox != null)
                    {
                        conundrumBox.OnHelp(true);
                    }
                    return;
                }
            }
            else if (item.GetSid() == 3545)
            {
                if (!Stock.instance.CheckMaterial(3545))
                {
                    Unit lockBox = UnitsManager.instance.FindBySid(3544, false, false);
                    if (lockBox != null)
                    {
                        lockBox.OnHelp(true);
                    }
                    else
                    {
                        Helper.GoToShop("3544");
                    }

                    return;
                }
            }

            if (eventStr == "load" || eventStr == "unload")
            {
                bool isLoad = eventStr == "load";
                HelpShip(item, isLoad);
            }
            else
            {
                HelpStock(item, eventStr);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first one that applies wins, so an earlier sid rule
        /// overrides the controller and event rules below it. Sids 3643 and 3480 fall through to
        /// later checks when no matching unit is found. Sid 3236 with none in stock returns even
        /// when no 3238 unit exists.
        /// </summary>
        private void checkZoneEvent(IMissionItem item, string eventStr, string zeroTween, string controller)
        {
            if (item.GetSid() == 3643)
            {
                UnitSearchResult sr1 = FindUnitFromHelp(new List<int> {3642, 3645});

                if (sr1 != null && sr1.unit != null)
                {
                    // The cast assumes that the unit found for 3642 or 3645 is a Pet.
                    Pet pet = (Pet) sr1.unit;
                    pet.Clicked();
                    return;
                }
            }

            // Only "give" passes 2 to OpenPetWindow; "feed" and every other event pass 1.
            if (controller == "pet")
            {
                if (eventStr == "feed")
                {
                    PetWindowManager.OpenPetWindow(1);
                }
                else if (eventStr == "give")
                {
                    PetWindowManager.OpenPetWindow(2);
                }
                else
                {
                    PetWindowManager.OpenPetWindow(1);
                }

                return;
            }

            if (item.GetSid() == 3478)
            {
                WindowManager.instance.AddWindowToQueue<TravelWindow>(WindowPriority.Normal);
                // The TravelWindow must be retrievable right after queueing, since its last
                // territory is highlighted at once.
                WindowManager.instance.GetWindow<TravelWindow>().territories.Last().Highlight(true);

                return;
            }

            if (item.GetSid() == 3480)
            {
                UnitSearchResult sr = FindUnitFromHelp(new List<int> {3480});

                if (sr != null && sr.unit != null)
                {
                    Conundrum conundrum = (Conundrum) sr.unit;
                    conundrum.OpenWindow();
                    return;
                }
            }

            if (item.GetSid() == 3236 && Stock.instance.GetMaterialCount(3236) == 0)
            {
                UnitSearchResult sr = FindUnitFromHelp(new List<int> {3238});

                if (sr != null && sr.unit != null)
                {
                    sr.unit.Clicked();
                }

                return;
            }

            if (eventStr == "spin")
            {
                EventsManager.Instance.OnOpenFortunaWindow();
                return;
            }

            // "openzone" uses the first tween sid as the zone id. Otherwise, when a unit of the
            // item's sid exists but the zone holding the first such unit is closed, ZoneHelp opens
            // that zone. Only when neither applies does the request fall to UnitHelp with no sid.
            // GetMapId must return at least one id, since First throws on an empty sequence.
            if (eventStr == "openzone")
            {
                ZoneHelp(zeroTween);
            }
            else if (UnitsManager.instance.GetCount(item.GetSid()) > 0
                     && !Island.GetIsland()
                         .IsOpenZone(Island.GetIsland().zoneManager
                             .GetMapId(Island.GetIsland()
                                 .GetUnitZoneId(UnitsManager.instance.FindBySid(item.GetSid(), false, false).replace
                                     .positionInGrid)
                                 .ToString()).First()))
            {
                // Recomputes the zone id used in the condition above: the zone of the first unit
                // found for the item's sid, taken at its grid position.
                ZoneHelp(Island.GetIsland()
                    .GetUnitZoneId(UnitsManager.instance.FindBySid(item.GetSid(), false, false).replace.positionInGrid)
                    .ToString());
            }
            else
            {
                UnitHelp(item, eventStr, zeroTween, "", controller);
            }
        }

        /// <summary>
        /// Returns the item's first tween unit sid as text, so [57, 12] gives "57". Returns an
        /// empty string when item is null or the list is empty.
        /// </summary>
        private static string GetZeroTweenSid(IMissionItem item)
        {
            string zeroTween = string.Empty;
            if (item != null && item.GetTweenUnitSid().Count >= 1)
            {
                zeroTween = item.GetTweenUnitSid()[0].ToString();
            }

            return zeroTween;
        }

        /// <summary>
        /// Dispatches on the find code: 0 is territory help, 1 zone or unit help, 2 shop, 3 ship or
        /// stock, 4 collection, 5 login-notice or rate windows, 12 pet shop and 15 visit help. Any
        /// other code does nothing. Codes 0, 1, 3, 4 and 15 dereference item, so only 2, 5 and 12
        /// work with a null item.
        /// </summary>
        public void HelpSwitcher(IMissionItem item, string eventStr, int find, string controller)
        {
            string zeroTween = GetZeroTweenSid(item);

            switch (find)
            {
                case 0:
                    findTerritory(eventStr, zeroTween, item.GetQuestId());
                    break;

                case 1:
                    checkZoneEvent(item, eventStr, zeroTween, controller);
                    break;

                case 2:
                    // Outside the four listed worlds the shop is not opened, and only
                    // HomeButtonLightning is switched on.
                    if (WorldManager.instance.IsMainWorld ||
                        WorldManager.instance.IsAbandonedTown ||
                        WorldManager.instance.IsWinterfell ||
                        WorldManager.instance.IsWeather)
                    {
                        GoToShop(zeroTween);
                    }
                    else
                    {
                        TopPanelBridge.UIPanel.HomeButtonLightning(true);
                    }

                    break;

                case 3:
                    checkShipHelp(item, eventStr);
                    break;

                case 4:
                    HelpInCollections(item.GetSid());
                    break;

                case 5:
                    if (eventStr == "facebook")
                    {
                        OpenFacebookChecked();
                    }
                    else if (eventStr == "rate")
                    {
                        OpenRateChecked();
                    }

                    break;

                case 12:
                    WindowManager.instance.AddWindowToQueue<PetShopWindow>(WindowPriority.Normal);
                    break;

                case 15:
                    if (WorldManager.instance.IsMainWorld || WorldManager.instance.IsAbandonedTown ||
                        WorldManager.instance.IsWinterfell || 
                        WorldManager.instance.IsWeather)
                    {
                        // The "user" argument has no effect, since findTerritory reads sidZero
                        // only for "state" and "visit" goes to ZikimoHelp.
                        findTerritory("visit", "user", item.GetQuestId());
                    }

                    break;
            }
        }

        public static void BirdsHelp()
        {
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.Normal, null, SimpleWindowType.BirdsHelp);
        }

        /// <summary>
        /// Queues the login notice window above other windows only when the quick internet check
        /// passes, and the no-internet window otherwise. OpenRateChecked follows the same pattern,
        /// with RateWindow at Normal priority.
        /// </summary>
        private static void OpenFacebookChecked()
        {
            if (NetworkManager.checkInternetQuick())
            {
                Hashtable param = new Hashtable
                {
                    {"needParticles", true},
                    {"needCheckBox", false}
                };
                WindowManager.instance.AddWindowToQueue<LoginNoticeWindow>(WindowPriority.OverOtherWindows, param);
            }
            else
            {
                WindowManager.instance.AddWindowToQueue<NoInternetWindow>(WindowPriority.Normal);
            }
        }

        private static void OpenRateChecked()
        {
            if (NetworkManager.checkInternetQuick())
            {
                Hashtable param = new Hashtable
                {
                    {"needParticles", true},
                    {"needCheckBox", false}
                };
                WindowManager.instance.AddWindowToQueue<RateWindow>(WindowPriority.Normal, param);
            }
            else
            {
                WindowManager.instance.AddWindowToQueue<NoInternetWindow>(WindowPriority.Normal);
            }
        }

        /// <summary>
        /// "light" opens the birds help window, "guestkick" and "visit" ask the friends presenter
        /// for help, and "state" runs TerritoryHelp with sidZero. Any other event does nothing.
        /// </summary>
        public void findTerritory(string eventStr, string sidZero, int questId)
        {
            switch (eventStr)
            {
                case "light":
                    BirdsHelp();
                    break;

                case "guestkick":
                case "visit":
                    ZikimoHelp();
                    break;

                case "state":
                    TerritoryHelp(sidZero);
                    break;
            }
        }

        private static void ZikimoHelp()
        {
            FriendsPresenter fp = TopPanelBridge.UIPanel.GetFriendsPresenter();

            // Does nothing when the top panel has no friends presenter.
            if (fp)
            {
                fp.OnHelp();
            }
        }

        private static void HighLightTravel(string sid)
        {
            Hashtable travelParam = new Hashtable() {{"territorySidToFind", sid}};

            WindowManager.instance.AddWindowToQueue<TravelWindow>(WindowPriority.Normal, travelParam);
        }

        /// <summary>
        /// The sid is passed as text under the "collection" key, after the window queue has been
        /// cleared.
        /// </summary>
        private static void HelpInCollections(int collectionSid)
        {
            WindowManager.instance.ClearQueue();
            Hashtable hash = new Hashtable {{"collection", collectionSid.ToString()}};
            WindowManager.instance.AddWindowToQueue<CollectionWindow>(WindowPriority.Normal, hash);
        }

        /// <summary>
        /// Queues the shop and, if the window can then be fetched, highlights decor item 2716 in
        /// it.
        /// </summary>
        private void OpenPortShop()
        {
            WindowManager.instance.AddWindowToQueue<ShopWindowNew>(WindowPriority.Normal);
            ShopWindowNew shopWindow = WindowManager.instance.GetWindow<ShopWindowNew>();

            if (shopWindow)
            {
                shopWindow.HighlightItem(2716, ShopItemType.Decor);
            }
        }

        /// <summary>
        /// Sid "1" only switches on the home button lighting. Any other sid, including an empty one
        /// from ZoneHelp, queues the travel window to find that territory and marks the PORT_NAME
        /// object as picked. GameObject.Find returns null when no such object exists, which leaves
        /// pickedUnit null.
        /// </summary>
        private static void TerritoryHelp(string sid = "")
        {
            if (sid == "1")
            {
                TopPanelBridge.UIPanel.HomeButtonLightning(true);
                return;
            }

            GameObject objToFind = GameObject.Find(PORT_NAME);
            HighLightTravel(sid);
            RaycastThrow.Instance.pickedUnit = objToFind;
        }

        /// <summary>
        /// Reads the zone's "land" from storage data, or an empty string if absent, so zoneId must
        /// be a storage key. A land that differs from the current island's name, including an empty
        /// one, is handed to TerritoryHelp. On the matching island, a closed zone is moved to and
        /// an open one needs nothing.
        /// </summary>
        private static void ZoneHelp(string zoneId)
        {
            string zoneLandId = string.Empty;

            if (GameData.instance.jsonData["storage"][zoneId].Keys.Contains("land"))
            {
                zoneLandId = GameData.instance.jsonData["storage"][zoneId]["land"].ToString();
            }

            Island isl = UnityEngine.Object.FindObjectOfType<Island>().GetComponent<Island>();

            if (zoneLandId != isl.name)
            {
                TerritoryHelp(zoneLandId);
            }
            else if (!isl.IsOpenZone(isl.zoneManager.GetMapId(zoneId).First()))
            {
                isl.zoneManager.MoveToZone(zoneId);
            }
        }

        /// <summary>
        /// Helps the first sid that has an open resource: calls UnderAll, marks the resource as
        /// picked, calls its OnHelp, then stops. Returns false for a null or empty list, or when no
        /// sid has an open resource, which lets UnitHelp go on to the unit search.
        /// </summary>
        private static bool GetResource(IEnumerable<int> sids)
        {
            if (sids == null)
            {
                return false;
            }

            bool result = false;
            foreach (int i in sids)
            {
                Unit resource = ResourceController.instance.GetOpenResource(i);
                
                if (!resource)
                {
                    continue;
                }
                
                Resource resourceComponent = resource.GetComponent<Resource>();
                resourceComponent.UnderAll();
                result = true;
                RaycastThrow.Instance.pickedUnit = resource.gameObject;
                resource.OnHelp();
                
                break;
            }

            return result;
        }

        /// <summary>
        /// Comparison that sorts units by Euclidean grid distance from the current raycast grid
        /// point, nearest first. Example: with the point at (0,0), first at (3,4) is 5 away and
        /// second at (1,1) is about 1.41 away, so it returns 1 and second sorts ahead. If either
        /// unit lacks a Replace, both compare equal. The point is re-read on every call.
        /// </summary>
        public static int CompareResourceHelp(Unit first, Unit second)
        {
            Vector2Int pointInGrid = RaycastSingle.GetPositionInGrid(true);

            Replace firstReplace = first.replace;

            if (firstReplace == null)
            {
                return 0;
            }

            Replace secondReplace = second.replace;

            if (secondReplace == null)
            {
                return 0;
            }

            Vector2 firstPosInGrid = firstReplace.positionInGrid;
            Vector2 secondPosInGrid = secondReplace.positionInGrid;

            float xDistance = pointInGrid.x - firstPosInGrid.x;
            float yDistance = pointInGrid.y - firstPosInGrid.y;

            float firstDistance = Mathf.Sqrt(xDistance * xDistance + yDistance * yDistance);
            xDistance = pointInGrid.x - secondPosInGrid.x;
            yDistance = pointInGrid.y - secondPosInGrid.y;

            float secondDistance = Mathf.Sqrt(xDistance * xDistance + yDistance * yDistance);

            if (firstDistance < secondDistance)
            {
                return -1;
            }

            return firstDistance > secondDistance ? 1 : 0;
        }

        /// <summary>
        /// With an item, returns its tween unit sids. Without one, merges the productors from
        /// Helper.CheckMaterialProductors with the game-data productors for sid, game-data entries
        /// first: helper ["7"] and data ["5","6"] give [5, 6, 7]. Returns null when neither source
        /// has any. Every entry must parse as an integer.
        /// </summary>
        private List<int> getMaterialsSids(IMissionItem item, string sid = "")
        {
            List<int> materialSID;
            if (item != null)
            {
                materialSID = item.GetTweenUnitSid();
            }
            else
            {
                List<string> productList = Helper.CheckMaterialProductors(sid);

                if (productList == null && !GameData.instance.materialsProductors.ContainsKey(sid))
                {
                    return null;
                }
                
                if (GameData.instance.materialsProductors.ContainsKey(sid))
                {
                    if (productList == null)
                    {
                        productList = GameData.instance.materialsProductors[sid];
                    }
                    else
                    {
                        // InsertRange edits the list returned by CheckMaterialProductors in place.
                        productList.InsertRange(0, GameData.instance.materialsProductors[sid]);
                    }
                }

                materialSID = productList.Select<string, int>(int.Parse).ToList();
            }

            return materialSID;
        }

        /// <summary>
        /// Resolves help for an item or, when item is null, for a material sid. An open resource
        /// wins first. Next comes a unit search whose callback may finish the job, then a found
        /// unit once its zone is open. In the four main worlds the fallbacks are stock packs, a
        /// stock building or the shop; elsewhere only the home button lighting is switched on.
        /// </summary>
        public void UnitHelp(IMissionItem item, string eventStr = "", string zeroTween = "", string sid = "",
            string _controller = "")
        {
            List<int> materialSID = getMaterialsSids(item, sid);

            // With no tween sid but a material sid, the first candidate sid becomes zeroTween, so
            // materialSID must be non-empty here.
            if (zeroTween == string.Empty && sid != string.Empty)
            {
                zeroTween = materialSID[0].ToString();
            }

            bool isResource = GetResource(materialSID);

            if (isResource)
            {
                return;
            }

            OnHelpParameterNew param = HelperFactory.GetHelpParameter(_controller, eventStr);
            // Only "harvest" sets needCollect, which is passed both to the search and to OnHelp as
            // Collect.
            bool needCollect = eventStr == "harvest";
            UnitSearchResult sr = FindUnitFromHelp(materialSID, needCollect, string.Empty, string.Empty, param);
            Unit unit = sr.unit;

            // Logs the unit found for sid when sid parses; this does not affect the result.
            if (int.TryParse(sid, out int resultSid))
            {
                Debug.Log(UnitsManager.instance.FindBySid(resultSid));
            }

            if (sr.delegateCalled)
            {
                return;
            }

            if (unit != null)
            {
                Island isl = unit.replace.unitIsland;
                string zoneId = isl.GetUnitZoneId(unit.replace.positionInGrid).ToString();

                // A unit in a closed zone is not helped yet: zoneManager.MoveToZone is called
                // instead and the method stops.
                if (!isl.IsOpenZone(isl.zoneManager.GetMapId(zoneId).First()))
                {
                    isl.zoneManager.MoveToZone(zoneId);
                    return;
                }

                string missionID = item != null ? item.GetMissionId().ToString() : string.Empty;
                LitJson.JsonData jsonData = item != null ? item.GetJsonData() : null;

                RaycastThrow.Instance.pickedUnit = unit.gameObject;

                // These events and controllers also click the unit before OnHelp. missionID and
                // jsonData stay empty when the help came from a sid rather than an item.
                if (eventStr == "improve" || eventStr == "invader" || eventStr == "singledecor" ||
                    _controller == "mine" || _controller == "changer" || _controller == "search")
                {
                    unit.Clicked();
                }

                unit.OnHelp(new OnHelpParameter()
                {
                    QuestID = missionID,
                    jsonData = jsonData,
                    Unit = unit,
                    Collect = needCollect
                });
            }
            else if (WorldManager.instance.IsMainWorld || WorldManager.instance.IsAbandonedTown ||
                     WorldManager.instance.IsWinterfell || 
                     WorldManager.instance.IsWeather)
            {
                // From here on item must be non-null. A productor pack already in stock is shown
                // in the stock window, and that ends the help.
                if (SearchPacksInStock(item.GetSid().ToString()))
                {
                    return;
                }

                // Yields the item's sid when it is a key among the stock buildings, and otherwise
                // the default pair's key 0. A non-zero value therefore means the item is present;
                // it is not a count.
                int count = Stock.instance.GetBuildings().FirstOrDefault(pair => pair.Key == item.GetSid()).Key;

                if (count != 0)
                {
                    HelpStock(item, eventStr);
                    return;
                }

                // zeroTween must be a storage key. A visible entry goes straight to the shop;
                // otherwise the shop simple window opens first.
                bool isUnitVisible = GameData.instance.jsonData["storage"][zeroTween]["visible"].ToString() == "1";
                if (isUnitVisible)
                {
                    GoToShop(zeroTween);
                }
                else
                {
                    OpenShopWindow(zeroTween);
                }
            }
            else
            {
                TopPanelBridge.UIPanel.HomeButtonLightning(true);
            }
        }

        /// <summary>
        /// Finds the first productor of sid that is in stock, opens the stock window at High
        /// priority if it is not already open, and highlights that productor there, then returns
        /// true. Returns false when sid has no productors or none of them are in stock.
        /// </summary>
        private static bool SearchPacksInStock(string sid)
        {
            List<string> productList = new List<string>();

            if (GameData.instance.materialsProductors.ContainsKey(sid))
            {
                productList = GameData.instance.materialsProductors[sid];
            }

            List<string> materialsInStock = productList
                .Where(materialSid => Stock.instance.CheckMaterial(int.Parse(materialSid))).ToList();
            
            foreach (string materialInStock in materialsInStock)
            {
                if (!WindowManager.instance.IsWindowOpen<StockWindow>())
                {
                    WindowManager.instance.AddWindowToQueue<StockWindow>(WindowPriority.High);
                }

                StockWindow window = WindowManager.instance.GetWindow<StockWindow>();
                window.Highlight(int.Parse(materialInStock), true);

                return true;
            }

            return false;
        }

        /// <summary>
        /// The order matters: the quest window is closed, and the ship window is queued, fetched,
        /// activated and initialized. Only then does OnHelp receive the target sid from the quest's
        /// "target" array together with the load direction.
        /// </summary>
        private static void HelpShip(IMissionItem missionItem, bool loadToShip)
        {
            WindowManager.instance.GetWindow<QuestWindow>().CloseWindow(false);

            LitJson.JsonData questJson = missionItem.GetJsonData();
            int sid = int.Parse(questJson["target"][0].ToString());

            WindowManager.instance.AddWindowToQueue<ShipWindow>(WindowPriority.OverOtherWindows);
            ShipWindow shipWindow = WindowManager.instance.GetWindow<ShipWindow>();

            if (!shipWindow)
            {
                return;
            }
            
            NGUITools.SetActive(shipWindow.gameObject, true);
            shipWindow.Initialization(false);
            shipWindow.OnHelp(sid, loadToShip);
        }

        /// <summary>
        /// Uses the quest's first target sid. If any is in stock, "gift" queues the quest window
        /// for this quest. Other events highlight the sid in the stock window and store need minus
        /// have in needSellFromQuestCount; need 10 and have 4 store 6. With none in stock, a simple
        /// window for the sid opens and the item's CloseSimpleWindow is subscribed to window close
        /// events.
        /// </summary>
        private static void HelpStock(IMissionItem missionItem, string eventStr)
        {
            LitJson.JsonData questJson = missionItem.GetJsonData();
            int sid = int.Parse(questJson["target"][0].ToString());

            if (Stock.instance.GetMaterialCount(sid) > 0)
            {
                if (eventStr == "gift")
                {
                    Hashtable hash = new Hashtable {{"questId", missionItem.GetQuestId().ToString()}};
                    WindowManager.instance.AddWindowToQueue<QuestWindow>(WindowPriority.Low, hash);
                }
                else
                {
                    WindowManager.instance.AddWindowToQueue<StockWindow>(WindowPriority.OverOtherWindows);
                    StockWindow stockW = WindowManager.instance.GetWindow<StockWindow>();
                    stockW.Highlight(sid, true);
                    int have = missionItem.GetHave();

                    int needCount = int.Parse(questJson["need"].ToString());
                    QuestManager.instance.needSellFromQuestCount = needCount - have;
                }
            }
            else
            {
                WindowManager.instance.helper.OpenSimpleWindow(sid, WindowPriority.Normal, null,
                    SimpleWindowType.Default);
                Window.OnCloseWindow += missionItem.CloseSimpleWindow;
            }
        }
    }
}
