/*
 * A target that sits at a random spot inside a rectangle and is taken when the lens rests on it.
 * OnTriggerStay2D subscribes GetGalaxy to Timer.OnTick once the lens is within 0.7 units and the
 * sid is still wanted, and leaving the lens cancels the wait. On a take it flashes the lens
 * particles, moves itself, tells Search, and raises OnItemTaken with the galaxy points.
 */
using UnityEngine;

public class StarObservatoryWindowItem : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite icon;

    private StarObservatoryWindowLens lens;
    private Sprite loadedSprite;
    private Collider2D collider;
    private SearchDTO searchDTO;
    private Search search;
    private bool isOnTick;
    private Vector3 maxPosition;
    private Vector3 minPosition;

    private float time = 0.7f;

    public string sid { get; private set; }

    public static event System.Action<int> OnItemTaken;

    public void Initialize(string sid, SearchDTO searchDTO, Search search, StarObservatoryWindowLens lens, Vector3 maxPosition, Vector3 minPosition)
    {
        this.maxPosition = maxPosition;
        this.minPosition = minPosition;
        time = 0.7f;
        this.lens = lens;
        this.sid = sid;
        this.searchDTO = searchDTO;
        this.search = search;

        loadedSprite = Resources.Load<Sprite>("BigSprites/StarObservatoryWindow/" + sid);
        icon.sprite2D = loadedSprite;
        Position();
    }

    public void UpdateItem()
    {
        Position();
    }

    private void Position()
    {
        // Random.Range with floats includes both ends, so the item can land on the edge of the
        // rectangle.
        float posX = UnityEngine.Random.Range(minPosition.x, maxPosition.x);
        float posY = UnityEngine.Random.Range(minPosition.y, maxPosition.y);

        transform.localPosition = new Vector3(posX, posY, 0);
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("StarObservatoryItem"))
        {
            // Touching another item picks a new position, and the Stay handler repeats this each
            // physics step until the two no longer touch.
            Position();
        }
    }
    public void OnTriggerExit2D(Collider2D collider)
    {
        if (!collider.CompareTag("StarObservatoryLens"))
        {
            return;
        }
        Timer.OnTick -= GetGalaxy;
        time = 0.7f;
        isOnTick = false;
    }
    public void OnTriggerStay2D(Collider2D collider)
    {
        if (collider.CompareTag("StarObservatoryItem"))
        {
            Position();
        }

        if (collider.CompareTag("StarObservatoryLens"))
        {
            // isOnTick stops a second GetGalaxy handler from being added while the lens stays over
            // the item.
            if (!searchDTO.NeedToTakeGalaxies.Contains(sid) || Vector3.Distance(collider.transform.position, transform.position) > 0.7f || isOnTick)
            {
                return;
            }
            Timer.OnTick += GetGalaxy;
            isOnTick = true;
        }
    }

    private void GetGalaxy()
    {
        // time starts at 0.7, so the first tick takes it to -0.3 and the take happens on that
        // tick.
        time--;

        if (time <= 0)
        {
            if (!searchDTO.NeedToTakeGalaxies.Contains(sid))
            {
                return;
            }
            lens.StartParticles();
            Position();
            search.UpdateGame(sid);
            if (OnItemTaken != null)
            {
                OnItemTaken(searchDTO.Points);
            }
            time = 0.7f;
            Timer.OnTick -= GetGalaxy;
            isOnTick = false;
        }
    }
    public void UnloadSprite()
    {
        Resources.UnloadAsset(loadedSprite);
        icon.sprite2D = null;
    }
}
