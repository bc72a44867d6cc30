// Stand-in for UnityEngine's AudioClip (not Unity): a named buffer of float samples with a length.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int sampleCount;
        int channelCount = 1;
        int sampleRate = 44100;
        float[] data;   // interleaved, sampleCount * channelCount; null until SetData (silent)

        AudioClip() { }

        // Length in seconds.
        public float length => sampleRate > 0 ? (float)sampleCount / sampleRate : 0f;
        // Samples per channel.
        public int samples => sampleCount;
        public int channels => channelCount;
        public int frequency => sampleRate;

        // A silent clip; the stream flag makes no difference here.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples < 0 || channels < 1 || frequency < 1)
                throw new ArgumentException("AudioClip.Create: bad length, channels or frequency");
            var clip = new AudioClip();
            clip.name = name;
            clip.sampleCount = lengthSamples;
            clip.channelCount = channels;
            clip.sampleRate = frequency;
            return clip;
        }

        // Copies interleaved samples starting at offsetSamples (per channel) into the buffer.
        public bool GetData(float[] buffer, int offsetSamples)
        {
            if (buffer == null || offsetSamples < 0 || offsetSamples > sampleCount)
                return false;
            int start = offsetSamples * channelCount;
            int total = sampleCount * channelCount;
            // Samples past the end of the clip are read as 0 in this stub, unlike Unity's GetData,
            // which wraps around and reads the rest from the start of the clip.
            for (int i = 0; i < buffer.Length; i++)
            {
                int k = start + i;
                buffer[i] = (data != null && k < total) ? data[k] : 0f;
            }
            return true;
        }

        // Writes interleaved samples starting at offsetSamples; what runs past the end is dropped.
        public bool SetData(float[] buffer, int offsetSamples)
        {
            if (buffer == null || offsetSamples < 0 || offsetSamples > sampleCount)
                return false;
            int total = sampleCount * channelCount;
            if (data == null)
                data = new float[total];
            int start = offsetSamples * channelCount;
            for (int i = 0; i < buffer.Length && start + i < total; i++)
                data[start + i] = buffer[i];
            return true;
        }

        // Reads a PCM WAV (8/16/24/32-bit integer or 32-bit float) into a clip; null when it isn't one.
        internal static AudioClip FromWav(string name, byte[] bytes)
        {
            if (bytes == null || bytes.Length < 12 || ReadTag(bytes, 0) != "RIFF" || ReadTag(bytes, 8) != "WAVE")
                return null;
            int pos = 12, format = 0, chans = 0, rate = 0, bits = 0;
            while (pos + 8 <= bytes.Length)
            {
                string tag = ReadTag(bytes, pos);
                int size = BitConverter.ToInt32(bytes, pos + 4);
                int body = pos + 8;
                if (size < 0 || body + size > bytes.Length)
                    size = bytes.Length - body;
                if (tag == "fmt " && size >= 16)
                {
                    format = BitConverter.ToUInt16(bytes, body);
                    chans = BitConverter.ToUInt16(bytes, body + 2);
                    rate = BitConverter.ToInt32(bytes, body + 4);
                    bits = BitConverter.ToUInt16(bytes, body + 14);
                }
                else if (tag == "data" && chans > 0 && rate > 0 && bits >= 8)
                {
                    int step = bits / 8;
                    int frames = size / (step * chans);
                    var clip = Create(name, frames, chans, rate, false);
                    var buf = new float[frames * chans];
                    for (int i = 0; i < buf.Length; i++)
                        buf[i] = ReadSample(bytes, body + i * step, bits, format == 3);
                    clip.SetData(buf, 0);
                    return clip;
                }
                pos = body + size + (size & 1);
            }
            return null;
        }

        static string ReadTag(byte[] b, int at) =>
            at + 4 <= b.Length ? System.Text.Encoding.ASCII.GetString(b, at, 4) : "";

        static float ReadSample(byte[] b, int at, int bits, bool isFloat)
        {
            switch (bits)
            {
                case 8: return (b[at] - 128) / 128f;
                case 16: return BitConverter.ToInt16(b, at) / 32768f;
                case 24: return ((b[at] | (b[at + 1] << 8) | ((sbyte)b[at + 2] << 16))) / 8388608f;
                case 32: return isFloat ? BitConverter.ToSingle(b, at) : BitConverter.ToInt32(b, at) / 2147483648f;
                default: return 0f;
            }
        }
    }
}
