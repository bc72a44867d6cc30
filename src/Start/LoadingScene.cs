// Scene 0, "Loading": the expiry check, and the loading screen that loads the house in the background.
using System.Collections;
using Dollhouse.Core;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Start
{
    public static class LoadingScene
    {
        public static void RegisterResources()
        {
            LoadGameData data = ScriptableObject.CreateInstance<LoadGameData>();
            data.name = LoadGameData.assetName;
            data.loadingScreenMainSprite = Art.Sprite("LoadingScreen", 1280, 720);
            data.iOSAppID = "1000000001";
            data.AndroidAppID = "com.dollhouse.house";
            data.parseGameID = 1;
            data.parseGameVersion = 1f;
            data.parseSelectedStore = General.Store.PlayStore;
            Host.RegisterResource(LoadGameData.assetName, data);
        }

        // Scene 0's expiry check, with the cut-off the scene sets (the end of its inspector range: the first
        // commit holds no scene). It is made before the first scene loads, whichever scene a start opens, so
        // it runs first at every start; the first scene then carries it.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void BuildExpiryCheck()
        {
            GameObject go = new GameObject("DisableGame");
            go.SetActive(false);
            DisableGame check = go.AddComponent<DisableGame>();
            check.year = 2080;
            check.month = 12;
            check.day = 31;
            go.SetActive(true);
        }

        public static void Build()
        {
            GameObject root = Dollhouse.Start.Build.Root("LoadGame");
            LoadGame loadGame = root.AddComponent<LoadGame>();
            loadGame.backgroundSpriteRenderer = Dollhouse.Start.Build.Child(root, "Background").AddComponent<SpriteRenderer>();
            GameObject canvas = Dollhouse.Start.Build.Child(root, "Canvas");
            canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            GameObject status = new GameObject("Status", typeof(RectTransform));
            status.transform.SetParent(canvas.transform, false);
            ((RectTransform)status.transform).anchoredPosition = new Vector2(0f, -300f);
            root.AddComponent<LoadingScreen>().status = status.AddComponent<Text>();
            Dollhouse.Start.Build.Wake();
        }
    }

    // What the loading screen's UI did with LoadGame's public calls: it shows loadingStatus and, once the house
    // is loaded, asks for the storage permission when it is missing and not blocked, then lets the house in.
    public class LoadingScreen : MonoBehaviour
    {
        public Text status;

        IEnumerator Start()
        {
            LoadGame loadGame = GetComponent<LoadGame>();
            while (!loadGame.isMainSceneLoaded)
            {
                status.text = loadGame.loadingStatus;
                yield return null;
            }
            status.text = loadGame.loadingStatus;
            if (!loadGame.CheckForRequiredPermissions() && !loadGame.CheckIfBlocked())
            {
                bool answered = false;
                loadGame.completedRequest += sender => answered = true;
                loadGame.RequestPermission();
                while (!answered)
                    yield return null;
            }
            loadGame.AllowSceneActivation();
        }
    }
}
