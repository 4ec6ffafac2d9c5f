using UnityEngine;

/// <summary>
/// Runs the first-run tutorial: created by LoadManager when the save says so, it counts the
/// tutorial phases, each finished by a click on the unit or button the phase points at.
/// </summary>
public class TutorialController : MonoBehaviour
{
    public static TutorialController instance { get; private set; }

    public int tutoPhase;
    public readonly TutorialTent tutorialTent = new TutorialTent();

    private void Awake()
    {
        instance = this;
    }

    public void TutorialUnitClick()
    {
        tutoPhase++;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
