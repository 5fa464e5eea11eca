/*
 * Reads a stream into a string or byte array, and appends streams, strings or byte arrays onto a
 * stream. Reads first call MoveToBeginning, which only rewinds seekable streams, so a forward-only
 * stream is read from its current position. The string and byte array Append overloads wrap their
 * data in a MemoryStream and reuse the chunked stream copy.
 */
namespace MelvaBex.Bcl.Core.Extensions
{
    using System;
    using System.IO;
    using System.Text;

    public static class StreamExtensions
    {
        public static string GetStringValue(this Stream stream)
        {
            // Use this instead of TryGetBuffer
            // https://codereview.stackexchange.com/questions/234520/create-a-method-to-give-me-the-contents-of-a-stream-as-a-string
            string streamValue = null;
            if (stream != null)
            {
                stream.MoveToBeginning();
                // Disposing the reader also closes the stream, so it can't be reused afterwards.
                using (var streamReader = new StreamReader(stream, Encoding.UTF8, false))
                {
                    streamValue = streamReader.ReadToEnd();
                }
            }
            return streamValue;
        }

        public static byte[] ToByteArray(this Stream stream)
        {
            // -1 stays for a null or non-seekable stream and makes the overload below copy byte by
            // byte.
            long streamLength = -1;
            if (stream != null && stream.CanSeek)
            {
                streamLength = stream.Length;
            }
            return stream.ToByteArray(streamLength);
        }

        public static byte[] ToByteArray(this Stream stream, long length)
        {
            if (stream == null)
            {
                return null;
            }

            stream.MoveToBeginning();
            // If no length defined, we need to barbaric copy
            byte[] buffer;
            // Known length: e.g. a 10000-byte stream fills the buffer with reads of 4096, 4096 and
            // 1808 bytes before a read returns 0 and ends the loop.
            if (length != -1)
            {
                buffer = new byte[length];

                // iteratively read from the return stream into our respons stream reader.
                byte[] temp = new byte[4096];
                int pos = 0;
                int read = stream.Read(temp, 0, 4096);
                while (read != 0)
                {
                    Buffer.BlockCopy(temp, 0, buffer, pos, read);
                    pos += read;
                    read = stream.Read(temp, 0, 4096);
                }
            }
            else
            {
                using (MemoryStream copyStream = new MemoryStream())
                {
                    // Copy one byte at a time to ensure it is correctly de-allocated
                    int currentByte;
                    while ((currentByte = stream.ReadByte()) != -1)
                    {
                        copyStream.WriteByte((byte)currentByte);
                    }
                    buffer = copyStream.ToArray();
                }
            }

            return buffer;
        }

        public static void Append(this Stream thisStream, Stream input)
        {
            if (thisStream == null)
            {
                throw new ArgumentNullException(nameof(thisStream));
            }
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            // input is copied from its current position, not rewound, and each write uses only the
            // count that Read returned.
            byte[] buffer = new byte[4096];
            int len;
            while ((len = input.Read(buffer, 0, 4096)) > 0)
            {
                thisStream.Write(buffer, 0, len);
            }
            thisStream.Flush();
        }

        public static void Append(this Stream thisStream, string value)
        {
            // Null and empty both become zero bytes: nothing is written but thisStream is still
            // flushed, and a null thisStream is rejected by the stream overload.
            byte[] bytes = new byte[0];
            if (!string.IsNullOrEmpty(value))
            {
                bytes = Encoding.UTF8.GetBytes(value);
            }

            thisStream.Append(bytes);
        }

        public static void Append(this Stream thisStream, byte[] value)
        {
            // A null array is ignored, without a flush.
            if (value != null)
            {
                using (MemoryStream newStream = new MemoryStream(value))
                {
                    thisStream.Append(newStream);
                }
            }
        }

        /// <summary>
        /// Returns 0 after rewinding, or -1 for a null or non-seekable stream, which is left as is.
        /// </summary>
        public static long MoveToBeginning(this Stream stream)
        {
            if (stream != null && stream.CanSeek)
            {
                stream.Position = 0;
                return stream.Position;
            }
            return -1;
        }
    }
}
