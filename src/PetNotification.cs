/*
 * Cycles notification triggers for the indicators it is given. Each round moves the front
 * indicator to the back, fires an animator trigger named after it, schedules a "Close" trigger
 * after the display time, and waits the gap time. ShowNotifications replaces the queue, and a loop
 * that is already running reads the new queue on its next round. The loop ends only when a
 * supplied queue is empty, and OnDisable resets it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PetNotification : MonoBehaviour
{
    [SerializeField]
    private float timeNotificationIsDisplayed = 3f;
    [SerializeField]
    private float timeBetweenNotifications = 4f;

    private Animator noatificationAnimator;

    private Queue<PetIndicator> notificationsQueue;

    private bool isShowingNotification;

    private Animator NoatificationAnimator
    {
        get
        {
            return noatificationAnimator ?? (noatificationAnimator = GetComponent<Animator>());
        }
        set
        {
            noatificationAnimator = value;
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        // Clearing the flag lets the next ShowNotifications start a new loop; StopAllCoroutines
        // does not cancel a pending Invoke of CloseNoatification.
        isShowingNotification = false;
    }

    public void ShowNotifications(Queue<PetIndicator> noatificationsToShow)
    {
        notificationsQueue = noatificationsToShow;

        if (!isShowingNotification)
        {
            isShowingNotification = true;
            StartCoroutine(ShowNotificationRepeatedly());
        }
    }

    private IEnumerator ShowNotificationRepeatedly()
    {
        while (notificationsQueue.Count > 0)
        {
            PetIndicator nextNotification = GetNextNotificationFromQueue();       
            ShowNextNoatification(nextNotification.name);
            // With the defaults, Close fires at 3 s, before the next trigger at 4 s.
            Invoke("CloseNoatification", timeNotificationIsDisplayed);
            yield return new WaitForSeconds(timeBetweenNotifications);
        }
        isShowingNotification = false;
    }

    private PetIndicator GetNextNotificationFromQueue()
    {
        PetIndicator nextIndicator = notificationsQueue.Dequeue();
        // Re-enqueueing rotates the queue, so a non-empty queue never runs empty by itself.
        notificationsQueue.Enqueue(nextIndicator);
        return nextIndicator;
    }

    private void ShowNextNoatification(string name)
    {
        NoatificationAnimator.SetTrigger(name);
    }

    private void CloseNoatification()
    {
        NoatificationAnimator.SetTrigger("Close");
    }
}
