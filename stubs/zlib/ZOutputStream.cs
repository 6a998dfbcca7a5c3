/*
 * Stand-in für zlib.ZOutputStream (zlib für .NET), das hier kein Paket liefert.
 * Was hineingeschrieben wird, ist ein zlib-Strom (2 Byte Kopf, dann deflate); beim Schließen
 * wird er mit System.IO.Compression.DeflateStream entpackt in den umhüllten Strom geschrieben.
 * Nur die Member, die CDBFiles aufruft.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace zlib
{
    public class ZOutputStream : Stream
    {
        private Stream ziel;
        private MemoryStream gepackt = new MemoryStream();

        public ZOutputStream(Stream ziel)
        {
            this.ziel = ziel;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            gepackt.Write(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        public override void Close()
        {
            if (gepackt != null)
            {
                gepackt.Position = 2;
                using (DeflateStream entpackt = new DeflateStream(gepackt, CompressionMode.Decompress))
                {
                    entpackt.CopyTo(ziel);
                }
                ziel.Flush();
                gepackt = null;
            }
            base.Close();
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
