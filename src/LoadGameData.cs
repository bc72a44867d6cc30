/*
 * Holds project-wide settings in a ScriptableObject asset that is loaded once from Resources and
 * cached.
 */
using UnityEngine;
 
public class LoadGameData : ScriptableObject
{
	public const string assetName = "LoadGameData"; //not including the extension .asset
	private static LoadGameData instance;
 
	public static LoadGameData Instance
	{
		get
		{
			if (instance == null)
			{
				// Loaded from a Resources folder on first access; if the asset is missing, the
				// getter logs and returns null, and tries again on the next access.
				instance = Resources.Load<LoadGameData>(assetName);
 
				if (instance == null)
				{
                    Debug.Log(LoadGameData.assetName+".asset is inexistent!!");
				}
			}
			return instance;
		}
	}

    public void ReleaseInstance()
    {
        // Clears the cache so the next Instance access reloads the asset.
        instance = null;
    }
 
    public Sprite loadingScreenMainSprite;
    public string iOSAppID, AndroidAppID;
    public int parseGameID;
    public float parseGameVersion;
    public General.Store parseSelectedStore;
}
