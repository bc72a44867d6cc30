// Stand-in for the YoutubeVideo stream service component (not the original): no video service can be reached, so a request gives back the video's page URL, which the player can't stream.
using UnityEngine;

public class YoutubeVideo : MonoBehaviour
{
    public static YoutubeVideo Instance;

    public Texture2D backgroundImage;
    public Texture2D ytBadLink;
    public Texture2D ytNetConn;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    /// <summary>The address to load for a video id at a quality (360, 480, 720).</summary>
    public string RequestVideo(string videoId, int quality)
    {
        return "https://www.youtube.com/watch?v=" + videoId;
    }
}
