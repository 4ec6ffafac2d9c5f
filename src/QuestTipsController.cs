/*
 * Shows a quest tip window and, when it is clicked, sends the player toward whatever helps with
 * the quest: a unit passed in by the caller, or one found from the map entry of the quest's first
 * mission. Handle must run first; it wires the window's click event and the interface-switch
 * event, and UnHandle removes both and destroys the object. Interface switches start or stop a
 * delayed coroutine that plays the window's tween in reverse once no windows are queued, and play
 * it forward when the interface turns off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using SearchUnit;

public class QuestTipsController : TipController {
    private QuestTipWindow tipWindow;
    private Unit unit;

    public string sid;

    /// <summary>
    /// A param that is not a Unit leaves unit null; this is only logged, and clicks then take the
    /// findUnit branch instead. An empty _sid keeps whatever sid already holds.
    /// </summary>
    public override void Handle(object param = null, string _sid = "") {        
        unit = param as Unit;
        if (unit == null) {         
            Debug.LogWarning("QuestTipsController.Handle: unit = null");
        }
         
        tipWindow = GetComponent<QuestTipWindow>();
        tipWindow.ClickEvent += clickHandler;
            
        if (_sid != String.Empty) {
            sid = _sid;
        }
        
        InterfaceManager.OnInterfaceSwitch += uiOnOffHandler;  
    }

    public override void UnHandle() {        
        tipWindow.ClickEvent -= clickHandler;
        InterfaceManager.OnInterfaceSwitch -= uiOnOffHandler;
        Destroy(gameObject);        
    }

    /// <summary>
    /// The unit is set as RaycastThrow's picked unit before OnHelp, because OnHelp reads it to work
    /// out the destination path.
    /// </summary>
    void clickHandler(object sender, EventArgs e) {        
        if (unit != null) {            
            RaycastThrow.Instance.pickedUnit = unit.gameObject; // "unit" uses to determine a destination path in unit.OnHelp function      
            // Fallback target used when the quest id is missing from the quest table; otherwise
            // the first target of mission "1" replaces it.
            string targetSid = "150";

            var jsonData = GameData.instance.jsonData;
            var quests = jsonData["quests"];
            if (quests.Keys.Contains(sid)) { 
                    var targets = quests[sid]["missions"]["1"]["target"];
                    targetSid = targets[0].ToString();               
            }

            var help = new OnHelpParameter();
            help.QuestID = String.Empty;
            // The target is spliced into JSON text, so a target of 42 gives {"target" : [42]}.
            help.jsonData = JsonMapper.ToObject("{\"target\" : [" + targetSid + "]}");  
            unit.OnHelp(help);                        
        } else {            
            // The unit found here is stored in the field, so later clicks go through the branch
            // above.
            unit = findUnit(sid);
            // if the shop where you need to buy something for the quest isn't found
            // we will move you to the shop to buy something
            if (unit == null && WorldManager.instance.worldState == WorldState.TREASURE_WORLD) {
                return;
            }
            if (unit == null && WorldManager.instance.worldState != WorldState.TREASURE_WORLD ) {
                // No unit outside the treasure world: the first map sid of mission "1" is handed
                // to Helper.GoToShop.
                var mapSid = GameData.instance.jsonData["quests"][sid]["missions"]["1"]["map"][0].ToString();
                Helper.GoToShop(mapSid);              
            } else {                
                RaycastThrow.Instance.pickedUnit = unit.gameObject; // "unit" uses to determine a destination path in unit.OnHelp function           
                unit.OnHelp(String.Empty);
            }
        }
    }

    void uiOnOffHandler(bool enabled) {        
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD) {
            return;
        }
        if (enabled) {
            // Started by name so that StopCoroutine("showTip") below can stop it; Unity only stops
            // a string-started coroutine by its name.
            StartCoroutine("showTip");
        } else {
            StopCoroutine("showTip");
            if (tipWindow != null) {                
                tipWindow.tween.PlayForward();
            }
        }
    }

    // delay for tips in seconds
    IEnumerator showTip() {    
        // Waits 2 s, then polls every 0.2 s until WindowManager's queue is empty before playing
        // the tween in reverse.
        yield return new WaitForSeconds(2f);

        // wait until all of the uis aren't closed  
        while (WindowManager.instance.WindowsQueue.Count > 0) {
            yield return new WaitForSeconds(0.2f);
        }

        if (tipWindow != null) {            
            tipWindow.tween.PlayReverse();
        }       
        
    }

    /// <summary>
    /// Wraps the first map sid of the quest's mission "1" in a one-item list for FindUnitFromHelp
    /// and returns whatever unit that search yields, which may be null.
    /// </summary>
    Unit findUnit(string quest_id) {
        var mapSid = GameData.instance.jsonData["quests"][quest_id]["missions"]["1"]["map"][0].ToString();
        var possibleUnits = new List<int>();
        possibleUnits.Add(int.Parse(mapSid));
        var result = SearchUnitModule.Instance.FindUnitFromHelp(possibleUnits, false, string.Empty, string.Empty, null);
        var unit = result.unit;
        return unit;           
    }
    
    /// <summary>
    /// Repeats the unsubscribe from UnHandle so the static interface event drops this handler even
    /// when the object is destroyed some other way.
    /// </summary>
    void OnDestroy() {
        InterfaceManager.OnInterfaceSwitch -= uiOnOffHandler;
    }
}
