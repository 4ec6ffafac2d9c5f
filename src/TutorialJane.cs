using UnityEngine;

/// <summary>
/// Jane as the tutorial shows the character before joining: SwitchToReal puts the real character in place.
/// </summary>
public class TutorialJane : MonoBehaviour
{
    [SerializeField] private GameObject tutorialView;
    [SerializeField] private GameObject realView;

    public void SwitchToReal()
    {
        tutorialView.SetActive(false);
        realView.SetActive(true);
    }
}
