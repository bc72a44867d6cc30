/*
 * Converts AudioClip references to uint hashes and back, and can also export clip audio as WAV
 * files on disk. A clip's hash comes from the local reference table. When export is on and the
 * external table lacks that hash, the nested SavWav writes the clip's samples as 16-bit PCM and
 * the file path is registered under the hash. On read, a hash is resolved from an in-memory cache,
 * then the local table, then by loading the registered WAV file. A loaded clip is named with its
 * hash, so writing it again yields the same value.
 */
using System;
using System.IO;
using UnityEngine;
using System.Threading;
using System.Collections.Generic;
using System.Text;

namespace FastSerializer
{
    public class AudioClipSerializer : ISerializationHandler
    {
        /// <summary>
        /// Set by the constructor, so it refers to the last AudioClipSerializer created.
        /// </summary>
        public static AudioClipSerializer Instance = null;

        public AudioClipSerializer()
            : base(typeof(AudioClip))
        {
            Instance = this;

        }

        /// <summary>
        /// Folder that exported WAV files are written to; it is used only when Export is true.
        /// </summary>
        private string exportPath;
        public string ExportPath
        {
            get
            {
                return exportPath;
            }
            set
            {
                exportPath = value;
            }
        }
        
        private bool export;
        public bool Export
        {
            get { return export; }
            set { export = value; }
        }        

        /// <summary>
        /// Holds clips loaded from WAV files, keyed by hash, with uint hashes widened to ulong
        /// keys; this class only ever adds entries.
        /// </summary>
        Dictionary<ulong, AudioClip> cached = new Dictionary<ulong, AudioClip>();

        public uint ClipToHash(AudioClip clip)
        {
            uint hash = 0;
            hash = ResourcesContainer.Instance.localReferences.GetHash(clip);
            
            // A zero result is handled as a clip with no local entry and falls to the name-parsing
            // branch below.
            if (hash != 0)
            {
                // Each hash is exported at most once, because the external table is checked before
                // writing and the hash is registered right after.
                if (export && !ResourcesContainer.Instance.externalReferences.ResourceExists(hash))
                {
                    var path = Path.Combine(exportPath, clip.name + ".wav");
                    int clipSamples = clip.samples;
                    int clipChanels = clip.channels;
                    int frequency = clip.frequency;
                    // GetData fills interleaved samples, so the buffer needs samples times
                    // channels floats, e.g. 44100 stereo samples need 88200.
                    float[] samples = new float[clipSamples * clipChanels];
                    clip.GetData(samples, 0);

                    FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
                    SavWav.Save(fileStream, clipSamples, clipChanels, frequency, samples);
                    fileStream.Close();
                    
                    // Registering the path makes later ResourceExists checks skip this clip and
                    // lets HashToClip find the file.
                    ResourcesContainer.Instance.externalReferences.AddResourceToExternalTable(path, hash);
                }
            }
            else
                uint.TryParse(clip.name, out hash);

            return hash;
        }

        public AudioClip HashToClip(uint hash)
        {
            // Hash 0 returns null without any lookup.
            if (hash != 0)
            {
                AudioClip rtnClip;
				// The cache is checked first so each WAV file is loaded only once per hash.
				if (cached.TryGetValue (hash, out rtnClip))
					return rtnClip;
					
                rtnClip = (AudioClip)ResourcesContainer.Instance.localReferences.GetReference(hash);

                if (rtnClip != null)
                    return rtnClip;

                var externalClip = ResourcesContainer.Instance.externalReferences.GetResource(hash);

                if (externalClip != null)
                {
                    try
                    {
						// Loads the registered WAV file through a file URL and blocks the calling
						// thread, sleeping 2 ms between checks, until the request completes.
						var www = new WWW("file:///" + externalClip.path);
						www.threadPriority = UnityEngine.ThreadPriority.High;
						
						while (!www.isDone)
						{
							Thread.Sleep(2);
						}
						
						var clip = www.GetAudioClipCompressed(false, AudioType.WAV);
						// Naming the clip with its hash is what lets ClipToHash and Serialize
						// recover the same hash later.
						clip.name = hash.ToString();
						
						www.Dispose();
						cached.Add(hash,clip);

                        return clip;
                    }
                    catch (Exception e)
                    {
                        // Any failure while loading is logged, and the method then falls through
                        // to return null.
                        UnityEngine.Debug.LogError(e.Message);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Follows the same steps as ClipToHash, except that a null object writes 0 and the result
        /// goes to the stream.
        /// </summary>
        public override void Serialize(object obj, SerializationWriter writer)
        {
            var clip = obj as AudioClip;
            uint hash = 0;
            if (clip != null)
            {
                hash = ResourcesContainer.Instance.localReferences.GetHash(clip);
                if (hash != 0)
                {
                    if (export && !ResourcesContainer.Instance.externalReferences.ResourceExists(hash))
                    {
						var path = Path.Combine(exportPath, clip.name + ".wav");
						int clipSamples = clip.samples;
						int clipChanels = clip.channels;
						int frequency = clip.frequency;
						float[] samples = new float[clipSamples * clipChanels];
						clip.GetData(samples, 0);

						FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
						SavWav.Save(fileStream, clipSamples, clipChanels, frequency, samples);
						fileStream.Close();
						
                        ResourcesContainer.Instance.externalReferences.AddResourceToExternalTable(path, hash);
                    }
                }
                else
                    uint.TryParse(clip.name, out hash);
            }

            writer.writer.Write(hash);
        }


        public override object Deserialize(object obj, SerializationReader reader)
        {
            // Uses the same lookup order as HashToClip; IgnorePattern is called on every path
            // before returning, including the failure path at the end.
            var hash = reader.reader.ReadUInt32();

            if (hash != 0)
            {
                AudioClip rtnClip;
				if (cached.TryGetValue(hash,out rtnClip))
				{
					reader.IgnorePattern();
					return rtnClip;
				}
				
                rtnClip = (AudioClip)ResourcesContainer.Instance.localReferences.GetReference(hash);

                if (rtnClip != null)
                {
                    reader.IgnorePattern();
                    return rtnClip;
                }

                var externalClip = ResourcesContainer.Instance.externalReferences.GetResource(hash);

                if (externalClip != null)
                {
                    try
                    {
						var www = new WWW("file:///" + externalClip.path);
						www.threadPriority = UnityEngine.ThreadPriority.High;
						
						while (!www.isDone)
						{
							Thread.Sleep(2);
						}
						
						var clip = www.GetAudioClipCompressed(false, AudioType.WAV);
						clip.name = hash.ToString();
						
						www.Dispose();
						cached.Add(hash,clip);
						
						reader.IgnorePattern();
						return clip;
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError(e.Message);
                    }
                }
            }

            reader.IgnorePattern();
            return null;

        }

        /// <summary>
        /// Writes 16-bit PCM data behind a 44-byte RIFF/WAVE header.
        /// </summary>
        public static class SavWav
        {
            const int HEADER_SIZE = 44;

            public static void Save(FileStream fileStream, int clipSamples, int clipChanels, int frequency, float[] samples)
            {
                // Each float in the range -1 to 1 is scaled by 32767 and truncated, e.g. 0.5
                // becomes 16383 and -1 becomes -32767.
                short[] intData = new short[samples.Length];

                byte[] bytesData = new byte[samples.Length * 2];

                for (int i = 0; i < samples.Length; i++)
                {
                    intData[i] = (short)(samples[i] * 32767);
                }

                // Copies the raw bytes of the shorts in platform byte order, two bytes per sample.
                Buffer.BlockCopy(intData, 0, bytesData, 0, bytesData.Length);
                // The data goes in first, after a 44-byte gap, because the header's RIFF size is
                // taken from the length of the finished stream.
                fileStream.Seek(HEADER_SIZE, SeekOrigin.Begin);
                fileStream.Write(bytesData, 0, bytesData.Length);
                WriteHeader(fileStream, clipSamples, clipChanels, frequency);
            }

            static void WriteHeader(FileStream fileStream, int clipSamples, int clipChanels, int frequency)
            {
                fileStream.Seek(0, SeekOrigin.Begin);

                byte[] riff = Encoding.UTF8.GetBytes("RIFF");
                fileStream.Write(riff, 0, 4);

                // The RIFF size is the file length minus the 8 bytes of the id and size fields,
                // e.g. 1000 stereo samples give 4000 data bytes, a length of 4044 and a size of
                // 4036.
                byte[] chunkSize = BitConverter.GetBytes(fileStream.Length - 8);
                fileStream.Write(chunkSize, 0, 4);

                byte[] wave = Encoding.UTF8.GetBytes("WAVE");
                fileStream.Write(wave, 0, 4);

                byte[] fmt = Encoding.UTF8.GetBytes("fmt ");
                fileStream.Write(fmt, 0, 4);

                // 16 is the fmt chunk size for PCM, and the format code 1 below marks uncompressed
                // PCM.
                byte[] subChunk1 = BitConverter.GetBytes(16);
                fileStream.Write(subChunk1, 0, 4);

                ushort one = 1;

                byte[] audioFormat = BitConverter.GetBytes(one);
                fileStream.Write(audioFormat, 0, 2);

                // BitConverter gives four bytes for the int channel count; only the first two are
                // written, as the 16-bit field.
                byte[] numChannels = BitConverter.GetBytes(clipChanels);
                fileStream.Write(numChannels, 0, 2);

                byte[] sampleRate = BitConverter.GetBytes(frequency);
                fileStream.Write(sampleRate, 0, 4);

                // Bytes per second at 16 bits per sample, e.g. 44100 Hz stereo gives 176400; block
                // align below is bytes per frame, which is 4 for stereo.
                byte[] byteRate = BitConverter.GetBytes(frequency * clipChanels * 2);
                fileStream.Write(byteRate, 0, 4);

                ushort blockAlign = (ushort)(clipChanels * 2);
                fileStream.Write(BitConverter.GetBytes(blockAlign), 0, 2);

                ushort bps = 16;
                byte[] bitsPerSample = BitConverter.GetBytes(bps);
                fileStream.Write(bitsPerSample, 0, 2);

                byte[] datastring = Encoding.UTF8.GetBytes("data");
                fileStream.Write(datastring, 0, 4);

                // Data chunk size in bytes, which matches the length Save wrote.
                byte[] subChunk2 = BitConverter.GetBytes(clipSamples * clipChanels * 2);
                fileStream.Write(subChunk2, 0, 4);
            }

        }


    }

}
