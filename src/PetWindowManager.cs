/*
 * Opens the pet window with food for index 1 or toys for index 2. If no pet sid is set or no unit
 * has that sid, PetChangeWindow is queued instead; any other index does nothing.
 */
using System.Collections;

public class PetWindowManager {
	public static void OpenPetWindow(int index = 1) {
		if(EventsManager.Instance.petMaterialData.sid == 0 ||
				!UnitsManager.instance.FindBySid(EventsManager.Instance.petMaterialData.sid)) {
			WindowManager.instance.AddWindowToQueue<PetChangeWindow>();
			return;
		}
		if(index == 1) {
			Hashtable _tempParams = new Hashtable() {
				{"type", "1"}
			};
			WindowManager.instance.AddWindowToQueue<PetFoodWindow>(WindowPriority.Normal, _tempParams);
			return;
		}
		if(index == 2) {
			Hashtable _tempParams = new Hashtable() {
				{"type", "2"}
			};
			WindowManager.instance.AddWindowToQueue<PetFoodWindow>(WindowPriority.Normal, _tempParams);
			return;
		}
	}
}
