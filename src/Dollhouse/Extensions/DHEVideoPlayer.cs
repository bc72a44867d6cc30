/*
 * Plays a playlist of local, online or YouTube videos through the required MediaPlayerCtrl onto
 * mesh quads and UI RawImages, and shows a thumbnail while idle. Start collects the screens and
 * may append a fetched YouTube playlist, waiting up to three seconds for it. It then loads a
 * thumbnail, stops, and may autoplay. Play runs IPlay, which shows the loading texture, loads the
 * current entry through LoadVideo, waits for READY, and swaps UVs before playing. Stop restores
 * the thumbnail UVs and texture. The CurrentVideo property clamps or wraps the shared index used
 * by Next, Previous, OnEnd and LoadVideo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

using UnityEngine.UI;

namespace Dollhouse.Extensions
{
	/// <summary>
	/// Monobehaivour that allows to play videos with [MediaPlayerCtrl] using internal paths and Urls directly.
	/// <b>Also supports Youtube playlists, whose videos are added to the list when the playlist ID is set.</b>
	/// </summary>
	[RequireComponent(typeof(MediaPlayerCtrl))]
	public class DHEVideoPlayer : MonoBehaviour
	{
		/// <summary>
		/// Defines that type of video or stream to load.
		/// </summary>
		public enum enumVideoType
		{
			/// <summary>
			/// Values above 10000 mark YouTube entries, and subtracting 10000 gives the quality:
			/// Youtube_720 = 10720 gives 720. LoadVideo passes that number to the YouTube request,
			/// and LoadThumbnail uses the same test to find a video id.
			/// </summary>
			Internal = 0,
			Online = 10,
			Youtube_360 = 10360,
			Youtube_480 = 10480,
			Youtube_720 = 10720
		}

		/// <summary>
		/// "Youtube" quality defined with its original enum value.
		/// </summary>
		public enum enumVideoSizeType
		{
			m_360p = 360,
			m_480p = 480,
			m_720p = 720
		}

		/// <summary>
		/// Defines the type of playback for the video list.
		/// </summary>
		public enum enumPlaylistMode
		{
			/// <summary>
			/// OnEnd reads this mode. OneOnce stops after the current video. OneRepeat replays it.
			/// AllOnce advances until the last entry. AllRepeat advances and wraps to the first.
			/// </summary>
			OneOnce = 0,
			OneRepeat = 1,
			AllOnce = 2,
			AllRepeat = 3
		}

		/// <summary>
		/// Each video and its type tobe played.
		/// </summary>
		[System.Serializable]
		public class VideoPlayerVideo
		{
			public string title;
			/// <summary>
			/// Holds a file path or URL for Internal and Online, or a YouTube video id for the
			/// YouTube types.
			/// </summary>
			public string video; 
			public enumVideoType type;

			public VideoPlayerVideo()
			{
				title = video = string.Empty;
				type = enumVideoType.Internal;
			}

			public VideoPlayerVideo(string _title, string _video, enumVideoType _type)
			{
				title = _title;
				video = _video;
				type = _type;
			}
		}

		/// <summary>
		/// These are minimal shapes for JsonUtility to read a playlistItems response; only kind,
		/// each snippet's title and resourceId.videoId are mapped.
		/// </summary>
		[System.Serializable]
		public class YTData
		{
			public string kind;
			public YTItem[] items;
		}

		[System.Serializable]
		public class YTItem
		{
			public YTSnippet snippet;
		}

		[System.Serializable]
		public class YTSnippet
		{
			public YTSnipetResource resourceId;
			public string title;
		}

		[System.Serializable]
		public class YTSnipetResource
		{
			public string videoId;
		}

		/// <summary>
		/// The list of videos to play.
		/// </summary>
		[HeaderAttribute("Videos")]
		public List<VideoPlayerVideo> videos = new List<VideoPlayerVideo>();

		//Youtube

		/// <summary>
		/// The Youtube playlist ID whose videos are added to the list.
		/// </summary>
		[HeaderAttribute("Youtube Playlist")]
		public string videoList;

		/// <summary>
		/// The total length in the inspector to be played. Leave to zero for unlimited size.
		/// </summary>
		[TooltipAttribute("Leave this to zero for unresticted list length.")]
		public int allowedLength;
		
		//Optionals

		private int currentVideo;

		/// <summary>
		/// Thumbnail to be use when its not playing. If not, use the first Youtube video snapshot.
		/// </summary>
		public Texture2D thumbnail;

		/// <summary>
		/// Shown while a video loads; Start creates a 1x1 black texture if none is assigned.
		/// </summary>
		public Texture2D loadingTexture;

		/// <summary>
		/// When set, it replaces each mesh screen's material; otherwise only the shader is switched
		/// to Unlit/Texture.
		/// </summary>
		public Material customMaterial;
		
		/// <summary>
		/// Enable this to "Auto resize" the screens to the video.
		/// </summary>
		public bool autoResize = true;

		//Play settings
		[HeaderAttribute("Play Settings")]

		/// <summary>
		/// The audiosource attached in the inspector that can be 2D or 3D to be played with the video.
		/// </summary>
		public AudioSource audioSource;

		
		/// <summary>
		/// If true the player will automatically start the playlist.
		/// </summary>
		public bool autoPlay;

		/// <summary>
		/// Defines how the player should react when each video in the playlist ends.
		/// </summary>
		public enumPlaylistMode playlistMode;

		//Additional screens
		[HeaderAttribute("Additional Objects")]

		/// <summary>
		/// The list of extra screens that this video player will show the video. Its applied to planes, cubes and UGUI RawImages.
		/// </summary>
		public List<GameObject> screens;

		//Debugging
		[HeaderAttribute("Debug")]
		[SerializeField]
		[TooltipAttribute("If video playback crashes in the Editor, check this.")]
		bool safePlay;

		private MediaPlayerCtrl mediaPlayer;
		/// <summary>
		/// Holds only mesh screens, in the same order as renderers. RawImage screens are not
		/// listed, so thumbnails and UV swaps reach only mesh screens.
		/// </summary>
		private List<Mesh> meshes = new List<Mesh>();
		private List<MeshRenderer> renderers = new List<MeshRenderer>();

		/// <summary>
		/// Both are per-vertex sets for the quad built in CreateScreen. flippedUV gives each vertex
		/// its own corner (bottom-left gets 0,0). regularUV swaps top and bottom (bottom-left gets
		/// 0,1).
		/// </summary>
		private List<Vector2> flippedUV;
		private List<Vector2> regularUV;

		//Used for 2D
		RectTransform fullscreenBG;
		/// <summary>
		/// Both stay null when the game manager's fullscreen object has no Image, and then
		/// FullScreen does nothing.
		/// </summary>
		RectTransform fullscreenVideo;
		float fullscreenRatio;

		Texture2D texBlack;
		Texture2D texSafePlay;
		/// <summary>
		/// While true, SetThumbnail with no argument leaves the running video visible.
		/// </summary>
		bool playing;
		bool getThumbnail;
		bool gettingYTlist;
		bool flipThumb;
		/// <summary>
		/// flipVideo picks the UV set in IPlay and flipThumb the one in Stop; flipFullScreen
		/// mirrors the fullscreen background vertically.
		/// </summary>
		bool flipVideo;
		bool flipFullScreen;

		Vector3[] quadVertices;
		int[] quadTriangles;



		/// <summary>
		/// Indicates what video in the playlist is used for loading and reproducing an specific video when playing next or previous.
		/// </summary>
		[SerializeField]
		public int CurrentVideo
		{
			get 
			{

				// allowedLength limits the list only when it is positive and below the list size.
				// With 5 videos, allowedLength 3 gives 3, while 0 or 8 gives 5.
				int listLength = (allowedLength >= this.videos.Count || allowedLength <= 0) ? this.videos.Count : allowedLength;

				// The getter writes the corrected index back. With an empty list, index 0 becomes
				// -1 (or 0 under AllRepeat), which LoadVideo then rejects.
				if(currentVideo < 0)
				{
					currentVideo = 0;
				}
				else if(currentVideo >= listLength)
				{
					// Past the end, AllRepeat wraps to the first entry and other modes stay on the
					// last: with listLength 3, index 3 becomes 0 or 2.
					if(playlistMode == enumPlaylistMode.AllRepeat)
						currentVideo = 0;
					else 
						currentVideo = listLength - 1;
				}
				return currentVideo;
			}
			set 
			{
				// The setter applies the same clamp before storing, so Next never stores an
				// out-of-range index.
				int listLength = (allowedLength >= this.videos.Count || allowedLength <= 0) ? this.videos.Count : allowedLength;
				if(value < 0)
				{
					value = 0;
				}
				else if(value >= listLength)
				{
					if(playlistMode == enumPlaylistMode.AllRepeat)
						value = 0;
					else 
						value = listLength - 1;
				}
				
				currentVideo = value;
			}
		}
		
		IEnumerator Start () 
		{
			//Test if the YouTubeVideo Manager is there.
			if(!YoutubeVideo.Instance)
			{
				Debug.Log("<b>Place a YoutubeStreamManager from the DollHouse menu.</b>");
				this.enabled = false;
				yield break;
			}

			texBlack = new Texture2D(1,1);
			texBlack.SetPixel(0,0, Color.black);
			texBlack.Apply();
			texBlack.name = "black";

			if(loadingTexture == null)
			{
				loadingTexture = new Texture2D(1,1);
				loadingTexture.SetPixel(0,0, Color.black);
				loadingTexture.Apply();
				loadingTexture.name = "loadingTexture";
			}
			

			texSafePlay = YoutubeVideo.Instance.backgroundImage;
			
			if(!texSafePlay)
			{
				texSafePlay = new Texture2D(1,1);
				texSafePlay.SetPixel(0,0, new Color(.5f,0,0));
				texSafePlay.Apply();
				texSafePlay.name = "texSafePlay";
			}
			//Basic initializations
			mediaPlayer = GetComponent<MediaPlayerCtrl>();

			// The player's own object is always tried as a screen, and the filter below drops it
			// if it has neither a MeshFilter with MeshRenderer nor a RawImage.
			screens.Add(this.gameObject);

			GameObject test = MonoSingleton<DHGameManager>.Instance.fullscreen;

			if(test == null)
			{
				Debug.Log("<color=purple><b>Drag Overlay/FullScreenVideo on Manager/fullscreenVideo!</b></color>");	
			}
			else
			{	if(test.GetComponent<UnityEngine.UI.Image>())
				{
					fullscreenBG = test.GetComponent<RectTransform>();
					test = test.transform.GetChild(0).gameObject;

					screens.Add(test);
					fullscreenVideo = test.GetComponent<RectTransform>();
				}
			}
			
			FullScreen(false);
			
			// The loop walks backwards so that RemoveAt does not shift screens that have not been
			// checked yet.
			for (int i = screens.Count - 1; i >= 0; i--) 
			{
				if(!CreateScreen(screens[i]))
				{
					screens.RemoveAt(i);
				}
			}

			//Preparing to load and play
			mediaPlayer.m_TargetMaterial = screens.ToArray();

			mediaPlayer.audioSource = audioSource;

			// With autoResize, the same filtered screens are also given to the player to resize.
			if(autoResize)
				mediaPlayer.m_objResize = screens.ToArray();

			mediaPlayer.m_bSupportRockchip = true;
			// Controller autoplay is off because this component decides when Play is called.
			mediaPlayer.m_bAutoPlay = false;
			
			//Event Handles
			
			mediaPlayer.OnEnd += OnEnd;
			mediaPlayer.OnVideoError += OnError;
			mediaPlayer.OnReady += OnReady;
			// The three handlers are attached before AwakeMe; OnDestroy removes the same three.
			mediaPlayer.AwakeMe();
			
			
			// GetYTList runs synchronously up to its first yield, so gettingYTlist is already true
			// when the loop checks it. After three seconds the wait gives up, but the fetch keeps
			// running and may still append videos later.
			float timer = Time.time + 3;
			
			if(!string.IsNullOrEmpty(videoList))
			{
				StartCoroutine(GetYTList(videoList));
			}
			
			while(gettingYTlist)
			{
				if(Time.time > timer)
				{
					Debug.LogError("### YoutubePlayer ERROR: Couldn't load youtube playlist.");
					break;	
				}
				yield return null;
			}
			// The thumbnail loads after the playlist wait, so that ids fetched from the playlist
			// can supply it.
			StartCoroutine(LoadThumbnail());

			// Stop puts the thumbnail UVs and texture on every screen before any autoplay.
			Stop();

			if(autoPlay)
				Play ();
		}

		void OnDestroy()
		{
			if(mediaPlayer == null)
				return;
			mediaPlayer.OnEnd -= OnEnd;
			mediaPlayer.OnVideoError -= OnError;
			mediaPlayer.OnReady -= OnReady;
		}

		void OnEnd()
		{
			Stop();
			switch(playlistMode)
			{
				case enumPlaylistMode.OneRepeat :
					Play();
				break;
				case enumPlaylistMode.AllOnce :
				case enumPlaylistMode.AllRepeat :
					// AllOnce ends once CurrentVideo reaches the last index. AllRepeat relies on
					// the setter's wrap inside Next. OneOnce does nothing after Stop.
					if(playlistMode == enumPlaylistMode.AllOnce)
					{
						if(CurrentVideo >= ((allowedLength >= videos.Count || allowedLength <= 0) ? videos.Count : allowedLength) - 1)
							return;
					}
					Next();
				break;
			}
		}

		void OnReady()
		{
		}

		void OnError(MediaPlayerCtrl.MEDIAPLAYER_ERROR error1, MediaPlayerCtrl.MEDIAPLAYER_ERROR error2)
		{
			// A playback error leaves the bad-link image from the YouTube manager on the mesh
			// screens.
			Stop();
			getThumbnail = false;
			SetThumbnail(YoutubeVideo.Instance.ytBadLink);
			print ("### YoutubePlayer ERROR#: " + error1 + " : " + error2);
		}

		public MediaPlayerCtrl GetController()
		{
			return mediaPlayer;
		}
		/// <summary>
		/// Plays the current video.
		/// </summary>
		public void Play()
		{
			StartCoroutine(IPlay());
		}

		/// <summary>
		/// Stops the current video and restore the thumbnail.
		/// </summary>
		public void Stop()
		{
			// Clean UVs
			for (int i = 0; i < meshes.Count; i++) 
			{
				meshes[i].SetUVs(0, (flipThumb) ? flippedUV : regularUV);
			}

			playing = false;
			this.mediaPlayer.Stop();
			SetThumbnail();
		}

		public void Pause()
		{
			mediaPlayer.Pause();
			playing = false;
		}

		public void UnPause()
		{
			mediaPlayer.Play();
			playing = true;
		}

		/// <summary>
		/// Validates and selects the next video in the playlist.
		/// </summary>
		/// <param name="play">Automatically play that video.</param>
		public void Next(bool play = true)
		{
			Stop();
			CurrentVideo += 1;

			if(play)
				Play();
		}

		/// <summary>
		/// Validates and selects the previous video in the playlist.
		/// </summary>
		/// <param name="play">Automatically play that video.</param>
		public void Previous(bool play = true)
		{
			Stop();

			// From index 0 this jumps to the last allowed entry of the list.
			if(currentVideo > 0)
				CurrentVideo -=1;
			else
				currentVideo = ((allowedLength >= videos.Count || allowedLength <= 0) ? videos.Count : allowedLength) - 1;

			if(play)
				Play();
		}

		IEnumerator IPlay()
		{
			// The player gets five seconds to leave NOT_READY.
			float timer = Time.time + 5;

			SetThumbnail(loadingTexture);
			LoadVideo();

			while(mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY)
			{
				if(Time.time > timer)
					break;
				yield return null;
			}
			
			// If it is still not READY after a timeout or an error, the loading texture stays and
			// playing remains false.
			if(mediaPlayer.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.READY)
			{
				Debug.LogError("### YoutubePlayer ERROR: " + mediaPlayer.GetCurrentState());
				yield break;
			}

			for (int i = 0; i < meshes.Count; i++) 
			{
				meshes[i].SetUVs(0, (flipVideo) ? flippedUV : regularUV);
			}

			mediaPlayer.Play();
			// When not yet PLAYING it waits one frame, then marks playing either way.
			if(mediaPlayer.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING) 
				yield return null;
			playing = true;
		}

		/// <summary>
		/// Set the thumbnail in the screen the video is played to be applied.
		/// </summary>
		/// <param name="tex">The thumbnail to be seen.</param>
		public void SetThumbnail(Texture2D tex = null)
		{
			// An explicit texture is applied even during playback. With null, the thumbnail is
			// restored only when one exists and nothing is playing.
			if(tex != null)
			{
				for (int i = 0; i < renderers.Count; i++) 
				{
					renderers[i].material.mainTexture = tex;
				}
				return;
			}

			if(!thumbnail || playing) 
				return;
			else
			{
				for (int i = 0; i < renderers.Count; i++) 
				{
					renderers[i].material.mainTexture = thumbnail;
				}
			}
		}

		/// <summary>
		/// Loads the video based on the current video.
		/// </summary>
		void LoadVideo(VideoPlayerVideo vp_video = null)
		{
			// Reading CurrentVideo here clamps the index before it is checked against the list
			// size.
			if(this.videos == null  || videos.Count <= 0 || CurrentVideo < 0 || currentVideo >= videos.Count)
			{
				InvalidVideoPlayer();
				return;
			}

			if(vp_video == null)
				vp_video = videos[CurrentVideo];
			
			switch(videos[CurrentVideo].type)
			{
				case enumVideoType.Internal :
					mediaPlayer.Load(vp_video.video);
				break;
				case enumVideoType.Online :
					mediaPlayer.Load(vp_video.video);
				break;
				case enumVideoType.Youtube_360 :
				case enumVideoType.Youtube_480 :
				case enumVideoType.Youtube_720 :
					// Youtube_480 requests quality 480, and the manager's result is handed to Load
					// as the source.
					mediaPlayer.Load(YoutubeVideo.Instance.RequestVideo(vp_video.video, (int)vp_video.type - 10000));
					break;
			}
		}
		
		IEnumerator LoadThumbnail()
		{
			// Only when no thumbnail is set, the first YouTube entry's id is used to download its
			// preview image.
			if(!thumbnail  && this.videos.Count > 0)
			{
				string str = string.Empty;
				for (int i = 0; i < videos.Count; i++) 
				{
					if((int)videos[i].type > 10000)
					{
						str = videos[i].video;
						break;
					}
				}
				
				if(!string.IsNullOrEmpty(str))
				{
					WWW temp = new WWW("https://img.youtube.com/vi/" + str + "/0.jpg");
					
					yield return temp;
					
					// A failed download only logs and keeps the screens as they are.
					if(!string.IsNullOrEmpty(temp.error))
					{
						Debug.Log("<b>Problem loading video thumbnail from Youtube.</b>");
					}
					else
					{
						thumbnail = temp.texture;
						SetThumbnail();
					}
				}
			}
		}
		
		void InvalidVideoPlayer()
		{
			SetThumbnail(YoutubeVideo.Instance.ytNetConn);
		}
		
		/// <summary>
		/// Gets the youtube list by ID.
		/// </summary>
		IEnumerator GetYTList(string listID)
		{
			gettingYTlist = true;
			string clientKey = "YOUR_YOUTUBE_API_KEY";

			// One request returns at most 50 playlist items; each one is appended below as a
			// Youtube_360 entry.
			WWW www = new WWW("https://www.googleapis.com/youtube/v3/playlistItems?part=snippet&maxResults=50&playlistId=" + listID + "&key=" + clientKey);
			while(!www.isDone)
			{
				yield return null;
			}
			
			if(!string.IsNullOrEmpty(www.error))
			{
				// Errors that mention "resolve" show the network-connection image; other errors
				// just end the fetch.
				if(www.error.Contains("resolve"))
				{
					InvalidVideoPlayer();
				}
				// The flag is cleared on every exit so that Start's wait loop can finish.
				gettingYTlist = false;
				yield break;
			}
			
			YTData ytList = JsonUtility.FromJson<YTData>(www.text);

			// A response without items shows the bad-link image and adds nothing.
			if(ytList == null || ytList.items == null)
			{
				SetThumbnail(YoutubeVideo.Instance.ytBadLink);
				gettingYTlist = false;
				yield break;
			}

			foreach(YTItem item in ytList.items)
			{
				this.videos.Add(new VideoPlayerVideo(item.snippet.title, item.snippet.resourceId.videoId, enumVideoType.Youtube_360));
			}
			
			gettingYTlist = false;
		}
		
		/// <summary>
		/// Adds Meshfilters and RawImages to play the video, turning meshes into quads.
		/// </summary>
		bool CreateScreen(GameObject go)
		{
			// Returns false for null objects, for objects with no MeshFilter and no RawImage, and
			// for meshes with no renderer. Only the mesh case adds entries to meshes and
			// renderers.
			if(go == null)
				return false;

			MeshFilter mf = go.GetComponent<MeshFilter>();	
			
			if(mf == null)
			{
				return GetRawImageScreen(go);
			}
			
			MeshRenderer mr = go.GetComponent<MeshRenderer>();
			
			if(mr == null)
			{			
				return false;
			}
			
			Mesh m = mf.mesh;
			
			regularUV = new List<Vector2>( new Vector2[] {Vector2.up, Vector2.right, Vector2.one, Vector2.zero});
			flippedUV = new List<Vector2>( new Vector2[] {Vector2.zero, Vector2.one, Vector2.right, Vector2.up});

			// The mesh is replaced by a unit quad centred on the origin, so the object's scale
			// sets the screen size.
			quadVertices = new Vector3[]
			{
				new Vector2(-0.5f, -0.5f),
				new Vector2(0.5f, 0.5f),
				new Vector2(0.5f, -0.5f),
				new Vector2(-0.5f,  0.5f)
			};
			
			// Triangles (0,1,2) and (1,0,3) split the square along its diagonal from bottom-left
			// to top-right.
			quadTriangles = new int[] 
			{ 0, 1, 2, 1, 0, 3 };
			
			// Clear runs before the new vertices are assigned, so stale triangles never index past
			// them.
			m.Clear();
			m.vertices = quadVertices;
			m.triangles = quadTriangles;
			m.RecalculateNormals();
			
			//Set custom player mat

			if(customMaterial)
			{
				mr.material = customMaterial;
			}
			else
			{
				mr.material.shader = Shader.Find ("Unlit/Texture");
			}
			
			meshes.Add(m);
			renderers.Add(mr);
			
			return true;
		}

		/// <summary>
		/// Just validates the existence of a RawImage.
		/// </summary>
		/// <returns><c>true</c>, if raw image screen was gotten, <c>false</c> otherwise.</returns>
		bool GetRawImageScreen(GameObject go)
		{
			// RawImage screens are accepted as they are and get no mesh or UV handling.
			RawImage img = go.GetComponent<RawImage>();
			if(img == null)
				return false;

			//No need to validate texture, material or size, because its from UGUI
			
			
			return true;
		}

		/// <summary>
		/// Full screens the current video player and its linked objects when they are RawImages.
		/// </summary>
		/// <param name="fullscreen">Playes it in fullscreen mode if true.</param>
		public void FullScreen(bool fullscreen)
		{
			if(fullscreenBG == null)
				return;

			if(fullscreen)
			{
				// The ratio is y over x, so a scale of (2,1,1) gives 0.5.
				fullscreenRatio = this.transform.localScale.y/this.transform.localScale.x;
				// The video rect becomes a square whose side is the background's width.
				fullscreenVideo.sizeDelta = new Vector2(fullscreenBG.rect.width, fullscreenBG.rect.width);

				int temp = (flipFullScreen) ? -1 : 1;
				fullscreenBG.transform.localScale = new Vector3(1,temp, 1);
			}

			// Turning fullscreen off only hides the background; the size and scale set above are
			// kept.
			fullscreenBG.gameObject.SetActive(fullscreen);
		}

		void Update()
		{
			// Pressing A enters fullscreen; nothing in this method leaves it.
			if(Input.GetKeyDown(KeyCode.A))
			{
				FullScreen(true);
			}
		}
	}
}
