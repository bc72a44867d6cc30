// Stand-in for the MediaPlayerCtrl video plugin component (not the original): loads a local video file, reports its states, plays no pictures or sound.
// Load(name) is answered in the next frame: READY (OnReady; Play at once when m_bAutoPlay) when the file
// exists, else ERROR (OnVideoError). A name may be an absolute path, a file:// URL or a path under
// DATA/StreamingAssets (DATA = StandIn.Settings.DataRoot); network URLs can't be streamed here and fail.
// While PLAYING, time runs with the game clock; when the length read from an MP4 file's header has passed
// the state becomes END and OnEnd is called (a file whose length can't be read plays until stopped).
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        END,
        PLAYING,
        PAUSED,
        STOPPED,
        ERROR
    }

    public enum MEDIAPLAYER_ERROR
    {
        MEDIA_ERROR_UNKNOWN,
        MEDIA_ERROR_IO,
        MEDIA_ERROR_UNSUPPORTED
    }

    public delegate void VideoEnd();
    public delegate void VideoReady();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    public GameObject[] m_TargetMaterial;
    public GameObject[] m_objResize;
    public AudioSource audioSource;
    public bool m_bSupportRockchip;
    public bool m_bAutoPlay;

    [NonSerialized] public VideoEnd OnEnd;
    [NonSerialized] public VideoReady OnReady;
    [NonSerialized] public VideoError OnVideoError;

    [NonSerialized] MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    [NonSerialized] string fileName;
    [NonSerialized] string pendingLoad;
    [NonSerialized] float length;      // seconds; 0 when unknown
    [NonSerialized] float position;

    public void AwakeMe()
    {
        state = MEDIAPLAYER_STATE.NOT_READY;
        position = 0f;
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return state;
    }

    public void Load(string strFileName)
    {
        fileName = strFileName ?? "";
        pendingLoad = fileName;
        state = MEDIAPLAYER_STATE.NOT_READY;
        position = 0f;
        length = 0f;
    }

    public void Play()
    {
        switch (state)
        {
            case MEDIAPLAYER_STATE.READY:
            case MEDIAPLAYER_STATE.STOPPED:
            case MEDIAPLAYER_STATE.END:
                position = 0f;
                state = MEDIAPLAYER_STATE.PLAYING;
                break;
            case MEDIAPLAYER_STATE.PAUSED:
                state = MEDIAPLAYER_STATE.PLAYING;
                break;
        }
    }

    public void Pause()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED;
    }

    public void Stop()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING || state == MEDIAPLAYER_STATE.PAUSED || state == MEDIAPLAYER_STATE.END)
            state = MEDIAPLAYER_STATE.STOPPED;
        position = 0f;
    }

    void Update()
    {
        if (pendingLoad != null)
        {
            string name = pendingLoad;
            pendingLoad = null;
            Open(name);
            return;
        }
        if (state != MEDIAPLAYER_STATE.PLAYING) return;
        position += Time.deltaTime;
        if (length > 0f && position >= length)
        {
            state = MEDIAPLAYER_STATE.END;
            if (OnEnd != null) OnEnd();
        }
    }

    void Open(string name)
    {
        string path = LocalPath(name);
        if (path == null || !File.Exists(path))
        {
            state = MEDIAPLAYER_STATE.ERROR;
            if (OnVideoError != null) OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_IO, MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
            return;
        }
        length = Mp4Length(path);
        state = MEDIAPLAYER_STATE.READY;
        if (OnReady != null) OnReady();
        if (m_bAutoPlay && state == MEDIAPLAYER_STATE.READY) Play();
    }

    static string LocalPath(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        if (name.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return name.Substring("file://".Length);
        if (name.Contains("://")) return null; // a stream: no network video here
        if (Path.IsPathRooted(name)) return name;
        return Path.Combine(StandIn.Settings.DataRoot, "StreamingAssets", name);
    }

    // The duration in an MP4/MOV file's movie header (moov/mvhd), or 0.
    static float Mp4Length(string path)
    {
        try
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
                return FindMvhd(reader, reader.BaseStream.Length);
        }
        catch (Exception)
        {
            return 0f;
        }
    }

    static float FindMvhd(BinaryReader r, long end)
    {
        while (r.BaseStream.Position + 8 <= end)
        {
            long start = r.BaseStream.Position;
            long size = ReadUInt32BE(r);
            string type = Encoding.ASCII.GetString(r.ReadBytes(4));
            if (size == 1) size = (long)ReadUInt64BE(r);
            else if (size == 0) size = end - start;
            if (size < 8) return 0f;
            if (type == "moov") return FindMvhd(r, start + size);
            if (type == "mvhd")
            {
                int version = r.ReadByte();
                r.ReadBytes(3);
                ulong timescale, duration;
                if (version == 1)
                {
                    r.ReadBytes(16);
                    timescale = ReadUInt32BE(r);
                    duration = ReadUInt64BE(r);
                }
                else
                {
                    r.ReadBytes(8);
                    timescale = ReadUInt32BE(r);
                    duration = ReadUInt32BE(r);
                }
                return timescale == 0 ? 0f : (float)((double)duration / timescale);
            }
            r.BaseStream.Position = start + size;
        }
        return 0f;
    }

    static uint ReadUInt32BE(BinaryReader r)
    {
        byte[] b = r.ReadBytes(4);
        return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
    }

    static ulong ReadUInt64BE(BinaryReader r)
    {
        return (ulong)ReadUInt32BE(r) << 32 | ReadUInt32BE(r);
    }

    internal override string StandInDescribe()
    {
        return "video " + state + (string.IsNullOrEmpty(fileName) ? "" : " " + fileName);
    }
}
