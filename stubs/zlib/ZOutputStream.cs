// Stand-in for the zlib stream library the attachments core calls (written from its callers); hands on to SharpZipLib.
using System;
using System.IO;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace zlib
{
    public static class zlibConst
    {
        public const int Z_DEFAULT_COMPRESSION = -1;
    }

    /// <summary>
    /// Data that is not in the zlib format
    /// </summary>
    public class ZStreamException : IOException
    {
        public ZStreamException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Writes what it is given to the output stream in zlib format (with a level) or inflated from it (without);
    /// finish() completes the output
    /// </summary>
    public class ZOutputStream : Stream
    {
        private readonly Stream _out;
        private readonly int? _level;
        private readonly MemoryStream _input = new MemoryStream();
        private bool _finished;

        public ZOutputStream(Stream output)
        {
            _out = output;
        }

        public ZOutputStream(Stream output, int level)
        {
            _out = output;
            _level = level;
        }

        /// <summary>
        /// Unlike zlib.net's ZOutputStream, which compresses or inflates each buffer as it arrives
        /// and writes to the output at once, this stub only collects the bytes, so nothing reaches
        /// the output before finish() or Dispose.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            _input.Write(buffer, offset, count);
        }

        public void finish()
        {
            if (_finished)
            {
                return;
            }
            _finished = true;
            _input.Position = 0;
            try
            {
                if (_level.HasValue)
                {
                    using (var deflate = new DeflaterOutputStream(_out, new Deflater(_level.Value)) { IsStreamOwner = false })
                    {
                        _input.CopyTo(deflate);
                    }
                }
                else
                {
                    using (var inflate = new InflaterInputStream(_input, new Inflater()) { IsStreamOwner = false })
                    {
                        inflate.CopyTo(_out);
                    }
                }
            }
            catch (SharpZipBaseException ex)
            {
                throw new ZStreamException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Disposing finishes the data but leaves the output stream open, whereas zlib.net's close
        /// also closes it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                finish();
            }
            base.Dispose(disposing);
        }

        public override void Flush() { }
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
