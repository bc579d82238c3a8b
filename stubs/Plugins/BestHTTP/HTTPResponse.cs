// Stand-in for BestHTTP: a response read from a stream, whole or in streamed fragments, and the stream list that puts a
// made-up head in front of a file's bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BestHTTP.Extensions;

namespace BestHTTP
{
    public class HTTPResponse : IDisposable
    {
        private readonly Stream stream;
        private readonly List<byte[]> fragments = new List<byte[]>();

        public HTTPResponse(HTTPRequest request, Stream stream, bool isStreamed, bool isFromCache)
        {
            Request = request;
            this.stream = stream;
            IsStreamed = isStreamed;
            IsFromCache = isFromCache;
        }

        public HTTPRequest Request { get; }
        public bool IsStreamed { get; }
        public bool IsFromCache { get; }
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public byte[] Data { get; private set; }
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        /// <summary>Set once the last fragment has been handed to the request's callback.</summary>
        public bool IsStreamingFinished { get; internal set; }

        internal bool HasStreamedFragments
        {
            get { lock (fragments) return fragments.Count > 0; }
        }

        /// <summary>Takes the fragments that arrived since the last call; null when none did.</summary>
        public List<byte[]> GetStreamedFragments()
        {
            lock (fragments)
            {
                if (fragments.Count == 0) return null;
                List<byte[]> taken = new List<byte[]>(fragments);
                fragments.Clear();
                return taken;
            }
        }

        /// <summary>Reads the status line and the headers, then (with readPayloadData) the body: Content-Length bytes, or
        /// forceReadRawContentLength bytes, or else to the end of the stream. False when there is no status line.</summary>
        public bool Receive(int forceReadRawContentLength = -1, bool readPayloadData = true)
        {
            string[] status = (stream.ReadLine() ?? "").Split(new[] { ' ' }, 3);
            if (status.Length < 2 || !int.TryParse(status[1], out int code)) return false;
            StatusCode = code;
            Message = status.Length > 2 ? status[2] : "";
            long length = -1;
            for (string line = stream.ReadLine(); !string.IsNullOrEmpty(line); line = stream.ReadLine())
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && line.Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    length = long.Parse(line.Substring(colon + 1).Trim());
            }
            if (readPayloadData) ReadPayload(forceReadRawContentLength != -1 ? forceReadRawContentLength : length);
            return true;
        }

        /// <summary>Reads length bytes (-1: to the end) into Data, or for a streamed response into fragments of the
        /// request's StreamFragmentSize.</summary>
        internal void ReadPayload(long length)
        {
            int fragmentSize = Math.Max(Request.StreamFragmentSize, 1);
            MemoryStream body = new MemoryStream();
            byte[] buffer = new byte[IsStreamed ? fragmentSize : 64 * 1024];
            for (long left = length; left != 0;)
            {
                int room = buffer.Length - (IsStreamed ? (int)body.Length : 0);
                int read = stream.Read(buffer, 0, left < 0 ? room : (int)Math.Min(left, room));
                if (read <= 0) break;
                if (left > 0) left -= read;
                body.Write(buffer, 0, read);
                if (IsStreamed && body.Length >= fragmentSize) AddFragment(body);
            }
            if (IsStreamed) AddFragment(body);
            else Data = body.ToArray();
        }

        private void AddFragment(MemoryStream body)
        {
            if (body.Length == 0) return;
            lock (fragments) fragments.Add(body.ToArray());
            body.SetLength(0);
        }

        /// <summary>Lets go of the body.</summary>
        public void Dispose()
        {
            Data = null;
            lock (fragments) fragments.Clear();
        }
    }

    /// <summary>Streams one after another: writes go to the current one, reads run on into the next.</summary>
    public sealed class StreamList : Stream
    {
        private readonly Stream[] streams;
        private int index;

        public StreamList(params Stream[] streams) => this.streams = streams;

        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => index < streams.Length && streams[index].CanWrite;
        public override long Length => streams.Sum(s => s.Length);
        public override long Position { get => streams.Sum(s => s.Position); set => Seek(value, SeekOrigin.Begin); }

        public void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            Write(bytes, 0, bytes.Length);
        }

        public override void Write(byte[] buffer, int offset, int count) => streams[index].Write(buffer, offset, count);

        public override int Read(byte[] buffer, int offset, int count)
        {
            for (; index < streams.Length; index++)
            {
                int read = streams[index].Read(buffer, offset, count);
                if (read > 0) return read;
            }
            index = streams.Length - 1;
            return 0;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (origin != SeekOrigin.Begin) throw new NotSupportedException();
            long left = offset;
            foreach (Stream s in streams)
            {
                long here = Math.Min(left, s.Length);
                s.Position = here;
                left -= here;
            }
            index = 0;
            return offset - left;
        }

        public override void Flush()
        {
            foreach (Stream s in streams) s.Flush();
        }

        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing) foreach (Stream s in streams) s.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace BestHTTP.Extensions
{
    internal static class Extensions
    {
        /// <summary>Reads up to the next line feed, without the line ending; null at the end of the stream.</summary>
        public static string ReadLine(this Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != '\n') line.Append((char)b);
            if (b == -1 && line.Length == 0) return null;
            return line.ToString().TrimEnd('\r');
        }
    }
}
