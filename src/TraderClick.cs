/*
 * Forwards one press start and one press finish per touch to the parent TraderHelpWindow.
 * isPressed makes repeated OnPress calls with the same state do nothing.
 */
using UnityEngine;

public class TraderClick : MonoBehaviour
{
    [SerializeField]
    private TraderHelpWindow _parentWindow;

    private bool isPressed;
    
	private void Awake () {
        isPressed = false;
	}
	
	private void OnPress(bool isDown)
    {
        if (isDown && !isPressed)
        {
            _parentWindow.TraderPressStart();
            isPressed = true;
        }
        if (!isDown && isPressed)
        {
            _parentWindow.TraderPressFinish();
            isPressed = false;
        }
    }
}
