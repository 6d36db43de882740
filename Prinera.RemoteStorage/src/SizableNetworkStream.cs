/*
 * Wraps a source stream as a read-only stream whose Length is the size given at construction;
 * StoreMedia passes it as the S3 put request's input stream. Reads go to the wrapped stream and
 * advance a local position.
 */
using System;
using System.IO;

namespace Prinera.RemoteStorage
{
    public class SizableNetworkStream : MemoryStream
    {
        public Stream InputStream { get; private set; }
        public long StreamLength { get; private set; }

        private long _position;

        public SizableNetworkStream(Stream inputStream, long streamLength)
        {
            InputStream = inputStream;
            StreamLength = streamLength;
        }

        /// <summary>
        /// Reports the supplied size, never the inherited MemoryStream buffer's length.
        /// </summary>
        public override long Length
        {
            get
            {
                return StreamLength;
            }
        }

        public override long Position { get { return _position; } set { _position = value; } }

        public override void Flush()
        {
            InputStream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return InputStream.Seek(offset, origin);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int bytesRead = InputStream.Read(buffer, offset, count);
            // Advances by the bytes actually read, which may be fewer than count.
            _position += bytesRead;

            return bytesRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("This stream is read only.");
        }
    }
}
