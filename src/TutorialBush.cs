/*
 * On mouse down, forwards the press to Replace. On mouse up, removes child iTween and particle
 * objects, raises the resource click event, notifies the workers controller and tutorial, then
 * removes this component.
 */
using UnityEngine;

public class TutorialBush : MonoBehaviour, ITutorialUnit 
{
	#region ITutorialUnit implementation

	public void MouseDown()
	{
		GetComponent<Replace>().MouseDown();
	}

	public void MouseUp()
	{
		if (GetComponentInChildren<iTween>() != null)
		{
			Destroy(GetComponentInChildren<iTween>().gameObject);
		}
		if (GetComponentInChildren<ParticleSystem>() != null)
		{
			Destroy(GetComponentInChildren<ParticleSystem>().gameObject);
		}
		ResourceController.instance.InvokeClickResourceEvent(GetComponent<Resource>());
		WorkersController.Instance.ResourceClick(GetComponent<Resource>());
		TutorialController.instance.TutorialUnitClick();
		Destroy(this);
	}

	#endregion
}
