/*
 * Shows the game timer from searchDTO.Time. The Initialize that takes a SearchDTO sets the labels
 * and the parameterless one starts the per-tick refresh, so the first has to run before the
 * second.
 */
using UnityEngine;

public class StarObservatoryWindowTimerPanel : MonoBehaviour
{
    [SerializeField]
    private UILabel timeLabel;
    [SerializeField]
    private UILabel timerText;

    private SearchDTO searchDTO;

    public void Initialize(SearchDTO searchDTO)
    {
        this.searchDTO = searchDTO;
        timeLabel.text = Lang.localeDictionary["flash:1383229215303"];
        timerText.text = searchDTO.Time.ToString();
    }

    public void Initialize()
    {
        Timer.OnTick += OnTimerUpdate;
    }

    public void OnTimerUpdate()
    {
        timerText.text = searchDTO.Time.ToString();
        // At zero the handler removes itself, leaving the label on the final value.
        if (searchDTO.Time == 0)
        {
            Timer.OnTick -= OnTimerUpdate;
        }
    }

    public void ResetTimerText()
    {
        timerText.text = "00:00";
        Timer.OnTick -= OnTimerUpdate;
    }
}
