/*
 * Receive buffer over a MemoryStream: Write appends bytes at the end without moving the read
 * position, while reads, peeks and the BinaryReader consume from that position. Peek methods
 * restore the position afterwards and convert integers from network (big-endian) order. Reset
 * discards bytes already consumed, replacing both the stream and the reader.
 */
namespace WELRIFEN
{
    using System.IO;
    using System;
    using System.Net;

    public class WELRIFENStream
    {
        MemoryStream memStream_;
        BinaryReader binaryReader_;

        public WELRIFENStream()
        {
            this.memStream_ = new MemoryStream();
            this.binaryReader_ = new BinaryReader(this.memStream_);
        }

        ~WELRIFENStream()
        {
            this.binaryReader_.Close();
            this.memStream_.Close();
        }

        /// <summary>
        /// Returns 0 when fewer than four bytes remain or the stream is closed, so a 0 result
        /// cannot be told apart from a stored zero.
        /// </summary>
        public int PeekInt()
        {
            try
            {
                long position = this.binaryReader_.BaseStream.Position;
                try
                {
                    int val = this.binaryReader_.ReadInt32();
                    this.binaryReader_.BaseStream.Position = position;
                    return IPAddress.NetworkToHostOrder(val);
                }
                catch(EndOfStreamException)
                {
                    this.binaryReader_.BaseStream.Position = position;
                    return 0;
                }
            }
            catch(ObjectDisposedException)
            {
                return 0;
            }
        }

        public uint PeekUInt()
        {
            try
            {
                long position = this.binaryReader_.BaseStream.Position;
                uint val = this.binaryReader_.ReadUInt32();
                this.binaryReader_.BaseStream.Position = position;
                return (uint)IPAddress.NetworkToHostOrder((int)val);
            }
            catch(ObjectDisposedException)
            {
                return 0;
            }
        }

        public bool Read(byte[] byteArray, uint len)
        {
            // On a short read the position is put back, so a partial message stays in the buffer
            // to be read again once more data arrives.
            long position = this.binaryReader_.BaseStream.Position;
            int length = (int)len;
            int readSize = this.binaryReader_.Read(byteArray, 0, length);
            if (readSize < length)
            {
                if(position != this.binaryReader_.BaseStream.Position)
                    this.binaryReader_.BaseStream.Position = position;
                return false;
            }

            return true;
        }

        public bool Peek(byte[] byteArray, uint len)
        {
            long position = this.binaryReader_.BaseStream.Position;
            int length = (int)len;
            int readSize = this.binaryReader_.Read(byteArray, 0, length);
            if (readSize < length)
            {
                if(position != this.binaryReader_.BaseStream.Position)
                    this.binaryReader_.BaseStream.Position = position;
                return false;
            }

            this.binaryReader_.BaseStream.Position = position;
            return true;
        }

        /// <summary>
        /// GetBuffer returns the whole underlying array, which can be longer than GetLength; only
        /// bytes below Length hold data.
        /// </summary>
        public byte[] GetByteArray()
        {
            return this.memStream_.GetBuffer();
        }

        public BinaryReader GetBinaryReader()
        {
            return this.binaryReader_;
        }

        public uint GetLength()
        {
            return (uint)this.memStream_.Length;
        }

        public uint GetAvailableBytes()
        {
            return (uint)(this.memStream_.Length - this.memStream_.Position);
        }

        /// <summary>
        /// Seeking to the end and then restoring the old position appends new data while the reader
        /// keeps its place in the unread data.
        /// </summary>
        public void Write(byte[] bytes, int len)
        {
            long oldPosition = this.memStream_.Position;
            this.memStream_.Seek(0, SeekOrigin.End);
            this.memStream_.Write(bytes, 0, len);
            this.memStream_.Position = oldPosition;
        }

        /// <summary>
        /// Example: Length 100 and Position 60 copy the 40 unread bytes into a new stream at
        /// position 0; when everything was read the new stream is empty. Callers holding the reader
        /// from GetBinaryReader must fetch it again, because the old one is closed here.
        /// </summary>
        public void Reset()
        {
            if (this.memStream_.Position <= 0)
                return;

            MemoryStream newStream = new MemoryStream();
            BinaryReader br = new BinaryReader(newStream);

            if (this.memStream_.Length > this.memStream_.Position)
            {
                newStream.Write(this.memStream_.GetBuffer(), (int)this.memStream_.Position, 
                    (int)(this.memStream_.Length - this.memStream_.Position));
                newStream.Position = 0;
            }

            this.memStream_.Close();
            this.binaryReader_.Close();
        
            this.memStream_ = newStream;
            this.binaryReader_ = br;
        }
    }
}
