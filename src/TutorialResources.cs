using UnityEngine;

/// <summary>
/// Art the tutorial world swaps in as the player acts.
/// </summary>
public class TutorialResources : MonoBehaviour
{
    private static TutorialResources _instance;

    public static TutorialResources instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TutorialResources>();
            }
            return _instance;
        }
    }

    public Sprite openedBackPack;
}
