/*
 * Fills one booster description label from the locale dictionary, using the key passed in.
 */
using UnityEngine;

public class StarObservatoryWindowHelpWindowBoosterItem : MonoBehaviour {

    [SerializeField] private UILabel boosterDescription;

    public void Initialize(string locale) {
        boosterDescription.text = Lang.localeDictionary[locale];
    }

}
