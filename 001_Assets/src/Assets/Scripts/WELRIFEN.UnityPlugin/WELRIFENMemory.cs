/*
 * Fixed-size byte buffer that fills from its end toward its start, so each write lands in front of
 * the previous one; the transport writes a payload first, then saves a header into the same buffer
 * and sends the range from GetPosition for GetWrittenLength bytes.
 */
namespace WELRIFEN
{
    internal class WELRIFENMemory
    {
        byte[] byteArray_;	        // 이놈들은 기본 타입이다.
        uint writtenLen_;

        public WELRIFENMemory()
        {
        }

        public WELRIFENMemory(uint len)
        {
            this.byteArray_ = new byte[len];
        }

        public bool Write(byte[] byteArray, uint bufLen)
        {
            if (this.byteArray_ == null || byteArray == null)
                return false;

            if (bufLen > (this.byteArray_.Length - this.writtenLen_))
                return false;

            // Example: with a 10-byte array, writing 4 bytes sets the written length to 4 and
            // copies them to indexes 6 to 9; a following WriteByte stores at index 5.
            this.writtenLen_ += bufLen;

            uint pos = ((uint)this.byteArray_.Length - this.writtenLen_);

            System.Array.Copy(byteArray, 0, this.byteArray_, pos, (int)bufLen);

            return true;
        }

        public bool WriteByte(byte b)
        {
            if ((uint)this.byteArray_.Length <= this.writtenLen_)
                return false;

            this.writtenLen_++;

            uint pos = ((uint)this.byteArray_.Length - this.writtenLen_);

            this.byteArray_[pos] = b;

            return true;
        }

        public byte[] GetByteArray()
        {
            return this.byteArray_;
        }

        public uint GetAllocedLength()
        {
            return (uint)this.byteArray_.Length;
        }

        public uint GetWrittenLength()
        {
            return this.writtenLen_;
        }

        /// <summary>
        /// Index of the first written byte, equal to the array length when nothing is written.
        /// </summary>
        public uint GetPosition()
        {
            return ((uint)this.byteArray_.Length - this.writtenLen_);
        }
    }
}
