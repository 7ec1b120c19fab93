using System.IO;
using System.Text;
using UnityEngine;

namespace TMG.Serialization
{
    /// <summary>
    /// Writes 16-bit PCM WAV files: CreateEmpty reserves the header, ConvertAndWrite appends
    /// samples, WriteHeader fills the header in from the stream length.
    /// </summary>
    public static class SoundFileManager
    {
        private const int HeaderSize = 44;
        private const int BytesPerSample = 2;
        /// <summary>
        /// Samples passed to ConvertAndWrite come interleaved from the stereo output mix.
        /// </summary>
        private const int OutputChannels = 2;

        public static FileStream CreateEmpty(string filePath)
        {
            var fileStream = new FileStream(filePath, FileMode.Create);
            fileStream.Write(new byte[HeaderSize], 0, HeaderSize);
            return fileStream;
        }

        public static void ConvertAndWrite(FileStream fileStream, float[] samples)
        {
            var bytes = new byte[samples.Length * BytesPerSample];
            for (int i = 0; i < samples.Length; i++)
            {
                short value = (short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue);
                bytes[i * BytesPerSample] = (byte)value;
                bytes[i * BytesPerSample + 1] = (byte)(value >> 8);
            }
            fileStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// For a stream filled by ConvertAndWrite: the output sample rate and channel count.
        /// </summary>
        public static void WriteHeader(FileStream fileStream)
        {
            WriteHeader(fileStream, AudioSettings.outputSampleRate, OutputChannels);
        }

        /// <summary>
        /// Writes the whole clip to persistentDataPath/fileName.
        /// </summary>
        public static void Save(string fileName, AudioClip clip)
        {
            var samples = new float[clip.samples * clip.channels];
            clip.GetData(samples, 0);

            using (var fileStream = CreateEmpty(Path.Combine(Application.persistentDataPath, fileName)))
            {
                ConvertAndWrite(fileStream, samples);
                WriteHeader(fileStream, clip.frequency, clip.channels);
            }
        }

        private static void WriteHeader(FileStream fileStream, int sampleRate, int channels)
        {
            int dataSize = (int)fileStream.Length - HeaderSize;
            fileStream.Seek(0, SeekOrigin.Begin);

            using (var writer = new BinaryWriter(fileStream, Encoding.ASCII, true))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(HeaderSize - 8 + dataSize);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)channels);
                writer.Write(sampleRate);
                writer.Write(sampleRate * channels * BytesPerSample);
                writer.Write((short)(channels * BytesPerSample));
                writer.Write((short)(BytesPerSample * 8));
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(dataSize);
            }
        }
    }
}
