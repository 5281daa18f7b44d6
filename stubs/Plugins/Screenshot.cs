// Stand-in for the Screenshot plug-in (Screenshot.ScreenshotManager): saves a blank (white) screen image as a PNG in the album folder.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace Screenshot
{
    public static class ScreenshotManager
    {
        public static event Action<Texture2D> OnScreenshotTaken;
        public static event Action<string> OnScreenshotSaved;

        /// <summary>
        /// In this stub, format is ignored and the file always ends in .png under
        /// Application.persistentDataPath, whereas the plug-in saves the captured screen to the
        /// device's photo album.
        /// </summary>
        public static void SaveScreenshot(string name, string album, string format)
        {
            int width = Screen.width, height = Screen.height;
            Texture2D texture = new Texture2D(width, height);
            if (OnScreenshotTaken != null) OnScreenshotTaken(texture);

            string folder = Path.Combine(Application.persistentDataPath, album);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, SafeFileName(name) + ".png");
            File.WriteAllBytes(path, EncodeWhitePng(width, height));
            if (OnScreenshotSaved != null) OnScreenshotSaved(path);
        }

        static string SafeFileName(string name)
        {
            StringBuilder safe = new StringBuilder(name);
            for (int i = 0; i < safe.Length; i++)
                if (Array.IndexOf(Path.GetInvalidFileNameChars(), safe[i]) >= 0 || "<>:\"/\\|?*".IndexOf(safe[i]) >= 0) safe[i] = '-';
            return safe.ToString();
        }

        static byte[] EncodeWhitePng(int width, int height)
        {
            byte[] row = new byte[1 + width * 3];
            for (int i = 1; i < row.Length; i++) row[i] = 255;
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                for (int y = 0; y < height; y++) zlib.Write(row, 0, row.Length);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;   // bit depth
            header[9] = 2;   // colour type: RGB
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[12 + data.Length];
            WriteBigEndian(chunk, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            WriteBigEndian(chunk, 8 + data.Length, Crc32(chunk, 4, 4 + data.Length));
            stream.Write(chunk, 0, chunk.Length);
        }

        static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static uint Crc32(byte[] data, int offset, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
