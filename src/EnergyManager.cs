using UnityEngine;
using UnityEngine.UI;
using SaveManagerNamespace;

public class EnergyManager : MonoBehaviour {
    private static EnergyManager _instance;

    const int ENERGY_COUNT = 1;
    private int _delay = 180;
    public int lastGetTime { get; private set; }
    public int leftTime;

    public static EnergyManager instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<EnergyManager>();
            }

            return _instance;
        }
    }
    /// <summary>
    /// Метод, вызываемый при заходе в игру (для получения данных).
    /// </summary>
    public void LoadEnergy() {
        lastGetTime = int.Parse(SceneGameData.instance.UserJson["energy"].ToString());
        CheckTime();
    }
    /// <summary>
    /// Запись текущего времени в переменную lastGetTime, если переменная не имеет значения.
    /// </summary>
    private void CheckTime() {
        if (lastGetTime <= 0)
            lastGetTime = UnixTime.instance.GetNowTime();
    }
    /// <summary>
    /// Метод, добавляющий энергию пользователю после указанного времени.
    /// </summary>
    private void AddEnergy() {
        int currentTime = UnixTime.instance.GetNowTime();
        int deltaTime = currentTime - lastGetTime;
        int remainder = deltaTime % _delay;
        int countGainedEnergies = deltaTime / _delay;

        if (countGainedEnergies <= 0)
            return;

        var limitMarks = (Stock.instance.energyLimit-Stock.instance.GetMaterialCount(Sid.Energy));
        if (limitMarks > 0) {
            if (countGainedEnergies > limitMarks) // Если полученное количество энергии больше предела, то сделать = пределу
                countGainedEnergies = limitMarks;
            Stock.instance.Add(Sid.Energy, countGainedEnergies); // Если предел энергии не равен текущему, то добавляется на эту разницу.
        }
        lastGetTime = currentTime-remainder;
        leftTime = _delay;
    }

    void Start() {

        CheckTime();

        Timer.OnTick += Tick;

        _delay = int.Parse(GameData.instance.jsonData["options"]["EnergyRestoreTime"].ToString());

        leftTime = _delay;
        Invoke("AddEnergy", 2f); 
    }

    private void Tick() {
        leftTime--;

        if (leftTime <= 0) {
            AddEnergy();
        }
    }

    private void OnApplicationPause(bool pauseStatus) {
        if(pauseStatus)
            UnixTime.OnServerTimeSync += SyncAddEnergy;
    }

    private void SyncAddEnergy() {
        AddEnergy();
        UnixTime.OnServerTimeSync -= SyncAddEnergy;
    }

    private void OnDestroy() {
        Timer.OnTick -= Tick;
    }
}
