using UnityEngine;

/// <summary>
/// Hint texts shown while tiles are placed: where to put the first tile, how to draw a run from it,
/// and to confirm the run.
/// </summary>
public class DuplicateView : MonoBehaviour
{
    public enum TutorialTextType
    {
        FirstPlace,
        FinalPlace,
        Confirm,
    }

    [SerializeField] private GameObject firstPlaceText;
    [SerializeField] private GameObject finalPlaceText;
    [SerializeField] private GameObject confirmText;

    public void EnableDisableTutorialText(bool enable, TutorialTextType type)
    {
        if (enable)
        {
            firstPlaceText.SetActive(type == TutorialTextType.FirstPlace);
            finalPlaceText.SetActive(type == TutorialTextType.FinalPlace);
            confirmText.SetActive(type == TutorialTextType.Confirm);
            return;
        }

        GetText(type).SetActive(false);
    }

    private GameObject GetText(TutorialTextType type)
    {
        switch (type)
        {
            case TutorialTextType.FirstPlace:
                return firstPlaceText;
            case TutorialTextType.FinalPlace:
                return finalPlaceText;
            default:
                return confirmText;
        }
    }
}
