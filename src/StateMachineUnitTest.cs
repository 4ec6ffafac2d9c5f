/*
 * Exercises the state machines, logging a label before each call. Start runs only the translate
 * sequence. The other sequence registers a callback for FBComplete, sends both completion signals
 * in one order, resets, and then repeats them in the reverse order.
 */
#region using

using UnityEngine;
using StateMachine;

#endregion

/// <summary>
/// State machine unit test.
/// </summary>
public class StateMachineUnitTest: MonoBehaviour
{
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		StartTranslateState();
	}

	private void InitFB()
	{
		Debug.Log("Init");
		FacebookStateMachine.Instance.SetState(FacebookState.Init);

		Debug.Log("InitCallbackForState");
		FacebookStateMachine.Instance.InitCallbackForState(FacebookState.FBComplete, FBComplete);

		Debug.Log("FBFriendsComplete");
		FacebookStateMachine.Instance.SetState(FacebookState.FBFriendsComplete);

		Debug.Log("FBMeComplete");
		FacebookStateMachine.Instance.SetState(FacebookState.FBMeComplete);

		Debug.Log("Reset");
		FacebookStateMachine.Instance.Reset();

		Inverted();
	}

	private void Inverted()
	{
		Debug.Log("Init");
		FacebookStateMachine.Instance.SetState(FacebookState.Init);

		Debug.Log("InitCallbackForState");
		FacebookStateMachine.Instance.InitCallbackForState(FacebookState.FBComplete, FBComplete);

		Debug.Log("FBMeComplete");
		FacebookStateMachine.Instance.SetState(FacebookState.FBMeComplete);

		Debug.Log("FBFriendsComplete");
		FacebookStateMachine.Instance.SetState(FacebookState.FBFriendsComplete);
	}

	void FBComplete()
	{
		Debug.Log("FBComplete");
	}

	void StartTranslateState()
	{
		// Each log reads the state before the next SetState. The first line therefore shows the
		// starting state, followed by Default, Translate and Default after each transition.
		Debug.Log("TranslateStateDefault:" + TranslateObjectMachine.Instance.CurState);
		TranslateObjectMachine.Instance.SetState(TranslateState.Default);

		Debug.Log("TranslateStateTranslate:" + TranslateObjectMachine.Instance.CurState);
		TranslateObjectMachine.Instance.SetState(TranslateState.Translate);

		Debug.Log("TranslateStateDefault:" + TranslateObjectMachine.Instance.CurState);
		TranslateObjectMachine.Instance.SetState(TranslateState.Default);

		Debug.Log("TranslateState:" + TranslateObjectMachine.Instance.CurState);
	}
}
