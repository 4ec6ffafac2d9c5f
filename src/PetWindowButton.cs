using System.Collections;
using UnityEngine;

/// <summary>
/// Toggles between the food and toy views of PetFoodWindow. A button is enabled only when it leads
/// to the other view.
/// </summary>
public class PetWindowButton : MonoBehaviour {
	private Collider _collider;
	private UISprite sprite;
	[SerializeField] private PetWindowButton anotherButton;
	private PetFoodWindow window;
	[SerializeField]private PetButtonType type;

    private void Awake() {
    	_collider = GetComponent<Collider>();
    	sprite = GetComponent<UISprite>();
    	PetFoodWindow.InitializePetWindow += Init;
    }

    private void Init(int i) {
    	// In the food view (type 1) the Toy button is active; in the toy view the Food button is
    	// active.
    	if(i == 1) {
    		if(type == PetButtonType.Toy) {
    			Active();
    		} else {
    			Disable();
    		}
    	} else {
    		if(type == PetButtonType.Food) {
    			Active();
    		} else {
    			Disable();
    		}
    	}
    }

    public void Trigger() {
    	if(!window) {
    		window = WindowManager.instance.GetWindow<PetFoodWindow>();
    	}
    	window.CloseWindow();

    	// Queues a new window with the type flipped between "1" and "2", using the tempHash of the
    	// window that was just closed.
    	Hashtable _tempParams = new Hashtable() {
			{"type", window.tempHash["type"].ToString() == "1" ? "2" : "1"}
		};
		
		WindowManager.instance.AddWindowToQueue<PetFoodWindow>(WindowPriority.Normal, _tempParams);
    }

    public void Active() {
    	sprite.depth = 2;
    	_collider.enabled = true;
    }

    /// <summary>
    /// A depth of 7 draws the sprite above the active depth of 2, and the collider is turned off so
    /// it ignores clicks.
    /// </summary>
    private void Disable() {
    	sprite.depth = 7;
    	_collider.enabled = false;
    }

    private void OnDestroy() {
    	// Removes the handler so the static event does not call a destroyed button.
    	PetFoodWindow.InitializePetWindow -= Init;
    }
}
