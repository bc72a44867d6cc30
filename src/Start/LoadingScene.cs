// Scene 0, "Loading": the loading screen that loads the house in the background.
using System.Collections;
using Dollhouse.Core;
using StandIn;
using UnityEngine;

namespace Dollhouse.Start
{
    public static class LoadingScene
    {
        public static void RegisterResources()
        {
            LoadGameData data = ScriptableObject.CreateInstance<LoadGameData>();
            data.name = LoadGameData.assetName;
            data.loadingScreenMainSprite = Art.Sprite("LoadingScreen", 1280, 720);
            Host.RegisterResource(LoadGameData.assetName, data);
        }

        public static void Build()
        {
            GameObject root = Dollhouse.Start.Build.Root("LoadGame");
            LoadGame loadGame = root.AddComponent<LoadGame>();
            loadGame.backgroundSpriteRenderer = Dollhouse.Start.Build.Child(root, "Background").AddComponent<SpriteRenderer>();
            root.AddComponent<LoadingScreen>();
            Dollhouse.Start.Build.Wake();
        }
    }

    // What the loading screen's UI did with LoadGame's public calls: let the house in once it is loaded.
    public class LoadingScreen : MonoBehaviour
    {
        IEnumerator Start()
        {
            LoadGame loadGame = GetComponent<LoadGame>();
            while (!loadGame.isMainSceneLoaded)
                yield return null;
            loadGame.AllowSceneActivation();
        }
    }
}
