/*
 * The player-driven lens: while the mouse button is held it glides toward the pointer, and a star
 * it overlaps for one timer tick is scored. Initialize subscribes to the open-map boost events
 * that swap the main lens for a temporary one, and FinishGame removes those handlers and restores
 * the main lens, so the two calls pair up. Items call StartParticles when they are taken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StarObservatoryWindowLens : MonoBehaviour
{
    [SerializeField]
    private GameObject tempLense;
    [SerializeField]
    private GameObject mainLense;
    [SerializeField]
    private GameObject particles;

    private Search search;
    private SearchDTO searchDTO;
    private StarObservatoryWindowItem item;
    private bool isOnTick;
    private bool isOnStarTick;
    private Collider2D collider;
    
    private int speed = 7;
    private float time = 1.0f;
    private float starTime = 0.5f;

    public static event System.Action<int> OnItemTaken;

    public void Initialize(Search search, SearchDTO searchDTO)
    {
        this.search = search;
        this.searchDTO = searchDTO;
        Search.OnOpenMapBoostStarted += SetActiveFalse;
        Search.OnOpenMapBoostFinished += SetActiveTrue;
    }

    private void SetActiveFalse()
    {
        mainLense.SetActive(false);
        tempLense.SetActive(true);
    }

    private void SetActiveTrue()
    {
        mainLense.SetActive(true);
        tempLense.SetActive(false);
    }

    public void Update()
    {
        if (Input.GetMouseButton(0))
        {
            var mousePos = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
            // The lerp factor is Time.deltaTime times speed; at 60 frames per second that is about
            // 0.0167 × 7 ≈ 0.12, so each frame covers roughly an eighth of the remaining distance.
            transform.position = Vector3.Lerp(transform.position, mousePos, Time.deltaTime * speed);
        }
    }

    public void FinishGame()
    {
        tempLense.SetActive(false);
        mainLense.SetActive(true);
        Search.OnOpenMapBoostStarted -= SetActiveFalse;
        Search.OnOpenMapBoostFinished -= SetActiveTrue;
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("StarObservatoryItem"))
        {
            item = collider.GetComponent<StarObservatoryWindowItem>();
            if (!searchDTO.NeedToTakeGalaxies.Contains(item.sid) || Vector3.Distance(transform.position, item.transform.position) > 0.7f || isOnTick)
            {
                return;
            }
        }
    }

    public void OnTriggerStay2D(Collider2D collider)
    {
        if (collider.CompareTag("StarObservatoryStar"))
        {
            if (isOnStarTick)
            {
                return;
            }
            // The star collider is kept so that GetStar can move that star once the tick fires.
            this.collider = collider;
            Timer.OnTick += GetStar;
            isOnStarTick = true;
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("StarObservatoryStar"))
        {
            // Leaving the star before the tick cancels the pending score and resets the countdown.
            Timer.OnTick -= GetStar;
            isOnStarTick = false;
            starTime = 0.5f;
        }
    }

    private void GetStar()
    {
        // starTime starts at 0.5, so one tick brings it to -0.5 and the star is scored on the
        // first tick.
        starTime--;
        if (starTime <= 0)
        {
            Timer.OnTick -= GetStar;
            search.UpdateGame();
            if (OnItemTaken != null)
            {
                OnItemTaken(searchDTO.StarsPoints);
            }
            // RandomizePosition without an argument fades the star out before moving it to a new
            // random spot.
            StarObservatoryWindowStarItem star = collider.GetComponent<StarObservatoryWindowStarItem>();
            star.RandomizePosition();
            starTime = 0.5f;
            isOnStarTick = false;
        }
    }

    public void StartParticles()
    {
        particles.SetActive(true);
        StartCoroutine(ParticlesFalse());
    }

    private IEnumerator ParticlesFalse()
    {
        yield return new WaitForSeconds(1.0f);
        particles.SetActive(false);
    }
}
