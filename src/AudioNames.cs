/*
 * Collects the string names of the game's sound clips as constants, grouped by situation, and maps
 * each name to a numeric priority from 1 to 6.
 */
using UnityEngine;

public class AudioNames : MonoBehaviour {
    //Звуки переходов на новые уровни с полученными наградами
    public const string materialFly = "MaterialFly";
    public const string coinsFly = "CoinsFly";
    public const string experienceFly = "ExperienceFly";

    //Звуки получения подарков
    public const string treasureCollect = "TreasureCollect";

    //Звуки фермы
    public const string water = "Water";
    public const string plant = "Plant";
    public const string building = "FinishBuilding";

    //Окна
    public const string openWindow = "WindowOpen";
    public const string closeWindow = "WindowClose";

    //Кликанье
    public const string click = "Click";
    public const string arrowClick = "ArrowClick";
    public const string clickEmptyPlace = "EmptySpaceClick";

    //Квесты
    public const string questBegin = "NewQuest";
    public const string questEnd = "QuestDone";
    public const string newLevel = "LevelUp";

    //Открытие элемента сцены
    public const string sceneItem = "ItemWow";

    //Главная тема
    public const string mainMusic = "MainMusic";
    public const string birdsForest = "BirdsSong";


    /// <summary>
    /// Matches the given name against the constant values, not the field names, with exact
    /// case-sensitive comparison: "Click" returns 4, while "click" or "building" return 0, as does
    /// any name not listed. Values run 1 for reward flights, 2 for gifts and farm sounds, 3 for
    /// windows, 4 for clicks and a new quest, 5 for quest done, level up and scene item, and 6 for
    /// the two background tracks.
    /// </summary>
    public int GetAudioPriority(string audioName) {
        switch (audioName) {
            case materialFly: return 1;
            case coinsFly: return 1;
            case experienceFly: return 1;
            case treasureCollect: return 2;
            case water: return 2;
            case plant: return 2;
            case building: return 2;
            case openWindow: return 3;
            case closeWindow: return 3;
            case click: return 4;
            case arrowClick: return 4;
            case clickEmptyPlace: return 4;
            case questBegin: return 4;
            case questEnd: return 5;
            case newLevel: return 5;
            case sceneItem: return 5;
            case mainMusic: return 6;
            case birdsForest: return 6;
            default: return 0;
        }
    }
}
