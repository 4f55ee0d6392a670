// Stand-in only (no such class in Unity): what the Unity player does, for the host program to call. LoadScene builds a
// scene with SceneBuilder (objects made there get Awake and OnEnable once it returns, so the builder can wire their
// fields first), RunFrame runs one frame (Start, Update, coroutines, OnGUI, then destruction and scene loads),
// CreatePrefab makes a GameObject outside the scene (an asset) for Instantiate to copy.
using System;

namespace UnityEngine
{
    public static class Host
    {
        private static int sPendingScene = -1;

        public static Action<int> SceneBuilder { get; set; }

        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            return new GameObject(name, true, components);
        }

        public static void LoadScene(int buildIndex)
        {
            SceneObjects.DestroyAllSceneObjects();
            SceneObjects.Loading = true;
            try
            {
                SceneBuilder?.Invoke(buildIndex);
            }
            finally
            {
                SceneObjects.Loading = false;
            }
            SceneObjects.AwakeAll();
        }

        internal static void RequestScene(int buildIndex)
        {
            sPendingScene = buildIndex;
        }

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Input.BeginFrame();

            foreach (MonoBehaviour behaviour in SceneObjects.LiveBehaviours())
            {
                if (!behaviour.Started && behaviour.IsActiveAndEnabled)
                {
                    behaviour.Started = true;
                    SceneObjects.Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in SceneObjects.LiveBehaviours())
            {
                if (behaviour.Started && behaviour.IsActiveAndEnabled)
                {
                    SceneObjects.Send(behaviour, "Update");
                }
            }
            Coroutines.Step();

            GUIRecorder.BeginPass();
            foreach (MonoBehaviour behaviour in SceneObjects.LiveBehaviours())
            {
                if (behaviour.Started && behaviour.IsActiveAndEnabled && SceneObjects.HasMessage(behaviour, "OnGUI"))
                {
                    GUIRecorder.BeginBehaviour(behaviour);
                    SceneObjects.Send(behaviour, "OnGUI");
                }
            }
            GUIRecorder.EndPass();

            SceneObjects.FlushDestroyed();
            if (sPendingScene >= 0)
            {
                int scene = sPendingScene;
                sPendingScene = -1;
                LoadScene(scene);
            }
        }
    }
}
