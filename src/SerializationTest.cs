/*
 * Benchmarks the serializer on its own GameObject. It registers handlers, writes the prefab
 * through PrefabSerializer into a MemoryStream, rewinds and reads it back, and logs each phase's
 * time. SerializeMe runs a full round trip from the context menu, while the S and D keys run the
 * two halves separately and share the stream kept in a field.
 */
using UnityEngine;
using FastSerializer;
using System;
using System.IO;

//old class for benchmarks
public class SerializationTest : MonoBehaviour
{
    
    /// <summary>
    /// Holds the last Serialize output so a later Deserialize can read it; it stays null until S is
    /// first pressed.
    /// </summary>
    private MemoryStream serialized;

    [ContextMenu("SerializeMe")]
    public void SerializeMe()
    {
        float startTime = Time.realtimeSinceStartup;
        // Once Awake has registered handlers, Startup returns at once, so this time is near zero.
        TimeSpan initTime = MesureTime(delegate ()
        {
            FastSerializer.SerializationTypes.Startup();
        });

        Debug.Log("init:" + initTime.TotalMilliseconds);
        // Collecting first makes it less likely that a collection of earlier garbage lands inside
        // a timed section.
        GC.Collect();
        MemoryStream stream = new MemoryStream();

        TimeSpan serTime = MesureTime(delegate ()
        {
            FastSerializer.PrefabSerializer.SerializePrefab(this.gameObject, stream);
        });

        Debug.Log("serialize:" + serTime.TotalMilliseconds);

        // Rewind, or DeserializePrefab would start reading at the end of what was just written.
        stream.Seek(0, SeekOrigin.Begin);

        TimeSpan deserTime = MesureTime(delegate ()
        {
            FastSerializer.PrefabSerializer.DeserializePrefab(stream);
        });
        Debug.Log("deserialize:" + deserTime.TotalMilliseconds);
        // realtimeSinceStartup is in seconds, so this total is in seconds while the lines above
        // are in milliseconds.
        Debug.Log("total:" + (Time.realtimeSinceStartup - startTime));
    }


    public void Serialize()
    {
        GC.Collect();

        serialized = new MemoryStream();

        TimeSpan serTime = MesureTime(delegate ()
        {
            FastSerializer.PrefabSerializer.SerializePrefab(this.gameObject, serialized);
        });

        Debug.Log("serialize:" + serTime.TotalMilliseconds);
    }

    public void Deserialize()
    {
        GC.Collect();

        if (serialized == null)
        {
            Debug.Log("nothing serialized yet");
            return;
        }

        serialized.Seek(0, SeekOrigin.Begin);

        TimeSpan deserTime = MesureTime(delegate ()
        {
            FastSerializer.PrefabSerializer.DeserializePrefab(serialized);
        });
        Debug.Log("deserialize:" + deserTime.TotalMilliseconds);
    }


    //mesure code elapsed time
    public TimeSpan MesureTime(Action method)
    {
        System.Diagnostics.Stopwatch s = System.Diagnostics.Stopwatch.StartNew();
        method.Invoke();
        s.Stop();
        return s.Elapsed;
    }


    // Use this for initialization
    void Awake()
    {
        // Registers handlers before any key press, so they exist when S or D is pressed.
        FastSerializer.SerializationTypes.Startup();
    }


   // Update is called once per frame
   void Update () {
		if (Input.GetKeyDown(KeyCode.S))
		{
			Serialize();
		}
		if (Input.GetKeyDown(KeyCode.D))
		{
			Deserialize();
		}
	}
}
