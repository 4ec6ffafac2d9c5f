/*
 * Raises a static OnTick event about once per second of frame time. On every scene load it drops
 * all handlers except those whose target is a UnixTime object.
 */
using UnityEngine;
using System.Linq;

public class Timer : MonoBehaviour
{

	public delegate void timerDelegate();

	public static event timerDelegate OnTick;

	private float time = 0;

	public void Awake()
	{
		LoadManager.SceneLoad += LoadManagerOnSceneLoad;
	}

	private bool CheckForDestroy( System.Type targetType )
	{
		if ( targetType == typeof ( UnixTime ) )
		{
			return false;
		}

		return true;
	}

	private void Unsubscribe( System.Delegate del )
	{
		System.Type targetType = del.Target != null ? del.Target.GetType() : null;
		bool check = CheckForDestroy( targetType );
		if ( check ) OnTick -= del as timerDelegate;
	}

	private void LoadManagerOnSceneLoad()
	{
		if ( OnTick == null ) return;

		System.Delegate[] delegateList = OnTick.GetInvocationList();
		foreach ( System.Delegate del in delegateList )
		{
			Unsubscribe( del );
		}
	}

	private void OnTickHandler()
	{
		if ( OnTick == null ) return;
		OnTick();
	}

	public void Update()
	{
		time += Time.deltaTime;
		if ( time < 1 ) return;
		// Subtracting instead of resetting keeps the overshoot: 0.98 + 0.05 = 1.03 fires a tick
		// and leaves 0.03 toward the next one.
		time -= 1;
		OnTickHandler();
	}

	public static bool IsEventHandlerRegistered( timerDelegate searchDel )
	{
		// Compares by delegate equality, so the same method on the same target counts as
		// registered.
		if ( OnTick != null && searchDel != null )
			return OnTick.GetInvocationList().Any(
				curDelegate => curDelegate == ( System.Delegate ) searchDel );

		return false;
	}
}
