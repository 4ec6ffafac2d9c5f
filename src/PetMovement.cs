/*
 * Drives a pet sprite from its indicators. It writes each indicator's color band into an animator
 * integer named after the indicator, hands indicators at or below a threshold to PetNotification,
 * and switches between wandering and sitting. SetState supplies the indicators, applies all three
 * updates once and then subscribes them to the static OnIndicatorChanged event; OnDestroy removes
 * them. Because the event is static, a change to any indicator re-runs all three handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator), typeof(Walk))]
public class PetMovement : MonoBehaviour
{
    public Replace replace;
  
    /// <summary>
    /// The pet sits when any indicator's color is at or below this band, and may walk otherwise.
    /// </summary>
    public ColorOfPetIndicator colorWhenAnimationSwitches = ColorOfPetIndicator.Orange;
    public ColorOfPetIndicator colorWhenNoatificationShows = ColorOfPetIndicator.Orange;

    public PetNotification petNoatification;

    private PetIndicator[] petIndicators;
    private Animator _animator;
    private Walk _walk;
    private bool isWalcking = false;

    private Animator animator
    {
        get
        {
            // Fetched on first use and cached.
            return _animator ?? (_animator = GetComponent<Animator>());
        }
        set
        {
            _animator = value;
        }
    }

    private void Start()
    {
        _walk = GetComponent<Walk>();
        _walk.walkCenter = replace.positionInGrid;
        // Walking starts only once SetPetBehaviour finds the pet happy.
        _walk.walkStoped = true;
    }

    public void SetState(PetIndicator[] indicators)
    {
        petIndicators = indicators;

        SetIndicatorValuesInAnimator();
        UpdateNoatifications();
        SetPetBehaviour();
       
        PetIndicator.OnIndicatorChanged += SetIndicatorValuesInAnimator;
        PetIndicator.OnIndicatorChanged += UpdateNoatifications;
        PetIndicator.OnIndicatorChanged += SetPetBehaviour;
    }

    private void SetIndicatorValuesInAnimator()
    {
        foreach (PetIndicator indicator in petIndicators)
        {
            animator.SetInteger(indicator.name, (int)indicator.Color);
        }
    }

    private void UpdateNoatifications()
    {
        petNoatification.ShowNotifications(NotificationsToShow());
    }

    private Queue<PetIndicator> NotificationsToShow()
    {
        Queue<PetIndicator> noatificationsToShow = new Queue<PetIndicator>();
        foreach (PetIndicator indicator in petIndicators)
        {
            // Compares enum ordinals, so the threshold band and every lower band are queued.
            if (indicator.Color <= colorWhenNoatificationShows)
            {
                noatificationsToShow.Enqueue(indicator);
            }
        }
        return noatificationsToShow;
    }

    private void SetPetBehaviour()
    {
        if (IsPetHappy())
        {
           Walk();
        }
        else
        {
            Sit();
        }
    }

    private bool IsPetHappy()
    {
        foreach (PetIndicator indicator in petIndicators)
        {
            if (indicator.Color <= colorWhenAnimationSwitches)
                return false;
        }
        return true;
    }

    private void Walk()
    {
        // The flag keeps repeated happy updates from starting extra walk loops.
        if (!isWalcking)
        {
            StartCoroutine(StartWalk());
        }
        isWalcking = true;
    }

    private IEnumerator StartWalk()
    {
        float rndTime = Random.Range(7f, 8f);
        yield return new WaitForSeconds(rndTime);

        // Units placed from the shop, or already walking, skip this walk but keep the loop going.
        if (!replace.fromShop && !_walk.IsWalked)
        {
            _walk.StartWalk();
        }

        rndTime = Random.Range(10f, 12f);
        yield return new WaitForSeconds(rndTime);
        // The loop reschedules itself only while Walk has not been stopped.
        if(!_walk.walkStoped) StartCoroutine(StartWalk());
    }

    private void Sit()
    {
        StopWalk();
    }

    private void StopWalk()  
    {
        // Restores the sorting order computed from the grid position when movement ends.
        GetComponent<SpriteRenderer>().sortingOrder = replace.CalculateUnitDepth();
        if (_walk != null) 
            _walk.StopWalk();
        // Ends the StartWalk loop, the only coroutine this component starts.
        StopAllCoroutines();
        isWalcking = false; 
    } 

    private void OnDestroy()
    {
        PetIndicator.OnIndicatorChanged -= SetIndicatorValuesInAnimator;
        PetIndicator.OnIndicatorChanged -= UpdateNoatifications;
        PetIndicator.OnIndicatorChanged -= SetPetBehaviour;
    }
}
