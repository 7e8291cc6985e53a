/*
 * Compresses bytes with GZip behind a 4-byte length header and reverses it. Compress stores the
 * original byte count before the gzip data, and Decompress reads that count back to cap how much
 * it inflates, so the two are used as a pair.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace AiTrackerX
{
    public class Compressor
    {
        //Compress
        public static byte[] Compress(byte[] buffer)
        {
            MemoryStream memory = new MemoryStream();
            GZipStream stream = new GZipStream((Stream)memory, CompressionMode.Compress, true);
            stream.Write(buffer, 0, buffer.Length);
            // Closing flushes the final gzip block, and leaveOpen keeps the MemoryStream readable
            // afterward.
            stream.Close();
            memory.Position = 0L;
            byte[] buffer2 = new byte[memory.Length];
            memory.Read(buffer2, 0, buffer2.Length);
            byte[] destinationArray = new byte[buffer2.Length + 4];
            Buffer.BlockCopy((Array)buffer2, 0, (Array)destinationArray, 4, buffer2.Length);
            // The header holds the uncompressed length in the machine's byte order, so a 10-byte
            // input gives 10 at offset 0 and the gzip data from offset 4.
            Buffer.BlockCopy((Array)BitConverter.GetBytes(buffer.Length), 0, (Array)destinationArray, 0, 4);
            return destinationArray;
        }

        //Decompress
        public static byte[] Decompress(byte[] gzBuffer)
        {
            MemoryStream memory = new MemoryStream();
            int length = BitConverter.ToInt32(gzBuffer, 0);
            if (length < 0)
                throw new InvalidDataException("Invalid decompressed length.");
            memory.Write(gzBuffer, 4, gzBuffer.Length - 4);
            memory.Position = 0L;
            MemoryStream output = new MemoryStream();
            using (GZipStream stream = new GZipStream((Stream)memory, CompressionMode.Decompress))
            {
                byte[] chunk = new byte[4096];
                int remaining = length;
                while (remaining > 0)
                {
                    // Each read asks for at most 4096 bytes and never more than the header's
                    // count. If the data ends early, the result is shorter than the header says.
                    int read = stream.Read(chunk, 0, Math.Min(chunk.Length, remaining));
                    if (read == 0)
                        break;
                    output.Write(chunk, 0, read);
                    remaining -= read;
                }
            }
            return output.ToArray();
        }
    }
}
