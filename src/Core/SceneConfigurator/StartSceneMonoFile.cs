/*
 * Persistent bootstrap object that lives across scene loads. Awake creates the static
 * DataController and SerializedController that the data classes rely on. It also subscribes to
 * LoadManager.SceneLoad. On each scene load, InitFirst runs before the IsInitialised flag is set,
 * so ManagersInit runs only on the first load. InitEverySceneLoad passes its guard only on later
 * loads. When the app is paused, all data is written.
 */
using Core.DataManagement;
using UnityEngine;

namespace Core.SceneConfigurator {
    public class StartSceneMonoFile : MonoBehaviour {
        private const string FirstInitSceneName = "PreGameScene";
        private bool IsInitialised = false;

        public static DataController DataContr { get; private set; }
        public static SerializedController SerializedController { get; private set; }

        private void Awake() {
            DataContr = new DataController();
            SerializedController = new SerializedController();
            DontDestroyOnLoad(this);
            LoadManagersFromPregame();
            LoadManager.SceneLoad += LoadManagerOnSceneLoad;
        }

        private void Start() {
            LoadManagersAfterStart();
        }

        private void LoadManagersAfterStart() {
            
        }

        private void LoadManagerOnSceneLoad() {
            InitFirst();
            InitEverySceneLoad();
            // Setting the flag after both calls is what makes the first load take the first-time
            // path only.
            IsInitialised = true;
        }

        private void InitFirst() {
            if (IsInitialised) {
                return;
            }

            ManagersInit();
        }

        private void InitEverySceneLoad() {
            if (!IsInitialised) {
                return;
            }
        }

        private void LoadManagersFromPregame() {
        }

        private static void ManagersInit() {
        }

        private void OnApplicationPause(bool pause) {
            // Resume events are ignored, and data is saved only when the app goes into the
            // background.
            if (!pause) {
                return;
            }

            DataContr.WriteAll();
        }
    }
}
