/*
 * Reads the rest of a content entry into a new MemoryStream, copying it in 4096-byte chunks.
 */
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace MiveNix.Content
{
    public class StreamReader : ContentTypeReader<Stream>
    {
        protected override Stream Read(ContentReader input, Stream existingInstance) {
            var buf = new MemoryStream ();

            var readBuf = new byte[4096];
            int readCount;
            // The loop stops after the first read that fills less than the whole buffer. A read of
            // 0 writes nothing and, through continue, goes straight to that check.
            do
            {
                readCount = input.Read (readBuf, 0, readBuf.Length);
                if (readCount == 0)
                    continue;

                buf.Write (readBuf, 0, readCount);
            } while (readCount == readBuf.Length);

            return buf;
        }
    }
}
