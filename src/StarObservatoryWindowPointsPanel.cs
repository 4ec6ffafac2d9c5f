using UnityEngine;

public class StarObservatoryWindowPointsPanel : MonoBehaviour
{
    [SerializeField]
    private UILabel pointsLabel;
    [SerializeField]
    private UILabel pointsLocale;

    private SearchDTO searchDTO;
    private int points;
    private bool isMultipliedPoints;

    public void Initialize(SearchDTO searchDTO)
    {
        points = 0;
        this.searchDTO = searchDTO;
        pointsLabel.text = points.ToString();
        pointsLocale.text = Lang.localeDictionary["flash:1521024551102"];
    }

    public void Initialize()
    {
        StarObservatoryWindowLens.OnItemTaken += UpdatePoints;
        StarObservatoryWindowItem.OnItemTaken += UpdatePoints;
        Search.OnMultiplyPointsBooster += OnMultiplyPoints;
        Search.OnMultiplyBoostFinished += OnMultiplyPointFinished;
    }

    private void Update()
    {
#if UNITY_EDITOR
        if(Input.GetKeyDown(KeyCode.K))
        {
            UpdatePoints(100);
        }
#endif
    }

    public void UpdatePoints(int points)
    {
        this.points += points;
        searchDTO.AllPointsPerGame += points;
        
        if(isMultipliedPoints)
        {
            pointsLabel.text = this.points + "(x2)";
        }
        else
        {
            pointsLabel.text = this.points.ToString();
        }
    }

    private void OnMultiplyPoints()
    {
        pointsLabel.color = Color.yellow;
        isMultipliedPoints = true;
        pointsLabel.text = points + "(x2)";
    }

    private void OnMultiplyPointFinished()
    {
        pointsLabel.color = Color.white;
        isMultipliedPoints = false;
        pointsLabel.text = points.ToString();
    }

    public void ResetPointsLabel()
    {
        pointsLabel.text = "0";
        points = 0;
        OnMultiplyPointFinished();
        StarObservatoryWindowLens.OnItemTaken -= UpdatePoints;
        StarObservatoryWindowItem.OnItemTaken -= UpdatePoints;
        Search.OnMultiplyPointsBooster -= OnMultiplyPoints;
        Search.OnMultiplyBoostFinished -= OnMultiplyPointFinished;
    }
}
