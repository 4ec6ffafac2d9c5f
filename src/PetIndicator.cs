/*
 * Holds one 0–100 value per indicator with its own decrease step, while all timing is static and
 * shared by every instance. The interval lengths come from whichever indicator was constructed
 * last. Each Timer tick advances two elapsed counters; when an interval is passed, either every
 * indicator in allIndicators is lowered or OnRewardUpdate fires. SetIndicatorTime replays the
 * intervals missed since the saved timestamps. PetIndicatorStart subscribes to the timer and
 * server time sync, and Dispose removes both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PetIndicator
{
    //Indicators
    public string name;
    private float value;
    private float decteasePercent;

    //timing
	private static int timeBetweenRewardUpdates;
	private static int timeBetweenDecreases;

	private static int timeFromPreviousRewardUpdate;
	private static int timeFromPreviousDecreace;

	private static int timeOfPreviousRewardUpdate;
    private static int timeOfPreviousDecrease;

	//Events
	public static event Action BeforeUpdate = ()=>{ };
	public static event Action AfterUpdate = () => { };
	public static event Action OnRewardUpdate = () => { };
    public static event Action OnIndicatorChanged = () => { };
   
	/// <summary>
	/// Each constructor call adds to this shared list, and nothing in this class removes entries.
	/// </summary>
	public static List<PetIndicator> allIndicators = new List<PetIndicator>();

    /// <summary>
    /// Stays -1 until the first accepted change.
    /// </summary>
    public float previousValue = -1;

    public PetIndicator(PetIndicatorValues values)
    {
         name = values.name;
         value = values.startValue;
	     timeBetweenRewardUpdates = (int)values.timeBetweenRewardUpdates;
	     timeBetweenDecreases = (int)values.timeBetweenDecreases;
	     decteasePercent = values.decreasePercent;

        allIndicators.Add(this);
    }


	public float Value
	{
		get
		{
			return value;
		}

		set
		{
			// The comparison runs before the clamp, so setting 150 when the value is 100 still
			// stores 100 and raises OnIndicatorChanged.
			if (this.value != value) 
            {
                previousValue = this.value;
				this.value = Mathf.Clamp(value, 0f, 100f);
				OnIndicatorChanged();
			}
		}
	}

	public ColorOfPetIndicator Color
	{
		get
		{
			// Quarter bands: 0–24.9 gives 0, 25–49.9 gives 1, 75–99.9 gives 3, and exactly 100
			// gives 4.
			return (ColorOfPetIndicator)(int)(value / 25f);
		}
	}

    /// <summary>
    /// Turns elapsed time back into a timestamp, which PetDataParser saves.
    /// </summary>
    public static int TimeOfPreviousRewardUpdate { get { return UnixTime.instance.GetNowTime() - timeFromPreviousRewardUpdate; } }
    public static int TimeOfPreviousDecrease { get { return UnixTime.instance.GetNowTime() - timeFromPreviousDecreace; } }

    public static void SetIndicatorTime(int timeOfPreviousRewardUpdate, int timeOfPreviousDecrease)
    {
        timeFromPreviousRewardUpdate = UnixTime.instance.GetNowTime() - timeOfPreviousRewardUpdate;
        timeFromPreviousDecreace = UnixTime.instance.GetNowTime() - timeOfPreviousDecrease;
        PetIndicator.timeOfPreviousRewardUpdate = timeOfPreviousRewardUpdate;
        PetIndicator.timeOfPreviousDecrease = timeOfPreviousDecrease;

        // Replays the older pending event first. For example, with intervals reward 60 and
        // decrease 100 and elapsed 130/150: a decrease runs (decrease elapsed 50), then a reward
        // (70), then another reward (10), and the loop stops.
        while (timeFromPreviousRewardUpdate > timeBetweenRewardUpdates || timeFromPreviousDecreace > timeBetweenDecreases)
        {
            if (timeFromPreviousRewardUpdate > timeBetweenRewardUpdates && (timeFromPreviousRewardUpdate >= timeFromPreviousDecreace || timeFromPreviousDecreace <= timeBetweenDecreases))
            {
                RewardUpdate();
            }
            else
            {
                DecreaceIndicatorValues();
            }
        }
    }

    public static int TimeToNextDecrease { get { return timeBetweenDecreases - timeFromPreviousDecreace; } }
    public static int TimeToNextRewardUpdate { get { return timeBetweenRewardUpdates - timeFromPreviousRewardUpdate; } }

    public static void PetIndicatorStart()
	{
		Timer.OnTick += Tick;
		UnixTime.OnServerTimeSync += RefreshTime;
	}

	private static void Tick()
	{
		// Each tick counts as one unit of time; an event fires only after elapsed time exceeds its
		// interval.
		timeFromPreviousDecreace++;
		if(timeFromPreviousDecreace > timeBetweenDecreases)
		{
			DecreaceIndicatorValues();
		}
		timeFromPreviousRewardUpdate++;
		if(timeFromPreviousRewardUpdate > timeBetweenRewardUpdates)
		{
			RewardUpdate();
		}
	}

	private static void DecreaceIndicatorValues()
	{
		BeforeUpdate();
		// Subtracting instead of zeroing carries any overshoot into the next interval.
		timeFromPreviousDecreace -= timeBetweenDecreases;
        timeOfPreviousDecrease = UnixTime.instance.GetNowTime();
        foreach (PetIndicator indicator in allIndicators)
		{
			// decteasePercent is taken off as absolute points on the 0–100 scale.
			indicator.Value = Mathf.Clamp(indicator.Value - indicator.decteasePercent, 0f, 100f);
		}
		AfterUpdate();
	}

	private static void RewardUpdate()
	{
		timeFromPreviousRewardUpdate -= timeBetweenRewardUpdates;
         timeOfPreviousRewardUpdate = UnixTime.instance.GetNowTime();
        OnRewardUpdate();
	}

	private static void RefreshTime()
	{
		// In a friend world, server sync leaves the elapsed counters unchanged.
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
			return;
		int now = UnixTime.instance.GetNowTime();
		timeFromPreviousRewardUpdate = now - timeOfPreviousRewardUpdate;
		timeFromPreviousDecreace = now - timeOfPreviousDecrease;
	}

	public static void Dispose()
	{
		Timer.OnTick -= Tick;
		UnixTime.OnServerTimeSync -= RefreshTime;
	}
}
