/*
 * Gzip-compresses a byte array behind a 4-byte header holding the uncompressed length, and
 * reverses that framing so Decompress can size its output before inflating.
 */
namespace AiTrackerX {
    using System;
    using System.IO;
    using System.IO.Compression;

    public class Compressor {

        public static byte[] Compress(byte[] buffer) {
            MemoryStream ms = new MemoryStream();
            GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true);
            zip.Write(buffer, 0, buffer.Length);
            // Closing writes the gzip footer into ms; the leaveOpen flag passed above keeps ms
            // readable afterwards.
            zip.Close();
            ms.Position = 0;

            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            byte[] gzBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            // The header is buffer.Length in BitConverter byte order, so 1000 input bytes
            // compressing to 120 bytes yield a 124-byte result.
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            return gzBuffer;
        }

        public static byte[] Decompress(byte[] gzBuffer) {
            MemoryStream ms = new MemoryStream();
            int msgLength = BitConverter.ToInt32(gzBuffer, 0);
            ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

            byte[] buffer = new byte[msgLength];

            ms.Position = 0;
            GZipStream zip = new GZipStream(ms, CompressionMode.Decompress);
            int offset = 0;
            int read;
            // A single Read may return fewer bytes than asked, so this loops until the buffer is
            // full or the stream ends, leaving any unfilled tail zero.
            while (offset < buffer.Length && (read = zip.Read(buffer, offset, buffer.Length - offset)) > 0)
                offset += read;

            return buffer;
        }
    }
}
