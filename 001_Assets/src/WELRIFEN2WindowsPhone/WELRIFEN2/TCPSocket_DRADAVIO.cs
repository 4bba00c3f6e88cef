/*
 * Defines the wire messages for a connect and secure-connect exchange, and the fixed header that
 * frames TCP payloads. Each message class follows one pattern: GetLength sums the field sizes,
 * Save writes the fields in declaration order and Load reads them back in that same order, so the
 * three must change together. Unless the sub-message flag is set, every message starts with its
 * own 32-bit ID in network byte order, and Load checks that ID before reading any field. Byte
 * lists go out as a big-endian 32-bit count followed by the bytes one at a time through the XDR
 * serializer. TcpTransportHeader writes and reads a fixed 7-byte big-endian header.
 */
using System.Net.Sockets;
using System.Net;
using System;
using System.IO;
using System.Collections.Generic;

namespace WELRIFEN.TCP_TP
{
    /// <summary>
    /// Carries no fields. Its whole encoding is the message ID, and it encodes to nothing when the
    /// sub-message flag is set.
    /// </summary>
    internal sealed class ReqConnect: XDR.IMessage
    {
        public override int GetID () {return nMsgID;}
        public override string GetName () {return "ReqConnect";}

        /// <summary>
        /// Returns the ID length when standalone and 0 as a sub-message, which matches exactly what
        /// Save writes.
        /// </summary>
        public override int GetLength ()
        {
            int iLength_ = 0;

            if ( bSubMessageFlag == false ) iLength_ += XDR.Translator.Serializer.GetIntLength ( nMsgID );

            return  iLength_;
        }

        /** Write message object to a stream.

            @param stream
            Writable stream.
        */
        public override void Save ( BinaryWriter stream )
        {
            // HostToNetworkOrder swaps to big-endian before BinaryWriter writes its usual
            // little-endian bytes, so the ID goes out in network byte order.
            if ( bSubMessageFlag == false ) stream.Write(IPAddress.HostToNetworkOrder ( nMsgID ));
        }

        /** Read message object from a stream.

            @param stream
            Readable stream.
        */
        public override void Load ( BinaryReader stream )
        {
            if ( bSubMessageFlag == false )
            {
                // Swaps the raw ID back to host order. A mismatch means the stream holds some
                // other message, and Load throws instead of reading on.
                int nMsgRead_ = IPAddress.NetworkToHostOrder ( stream.ReadInt32() );
                if ( nMsgRead_ != nMsgID )
                {
                    throw new XDR.XDRException ( "ReqConnect.Load() - Invalid message identifier" );
                }
            }

        }
        public override void SetSubMessageFlag ( bool bSubMessageFlag )
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        public override bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        /// <summary>
        /// Load compares the first four bytes against this value, so writer and reader must use the
        /// same number.
        /// </summary>
        public const int nMsgID = 103579626;

        /// <summary>
        /// When true, the ID prefix is neither counted, written nor checked. Load then relies on
        /// the caller already knowing the message type.
        /// </summary>
        private bool bSubMessageFlag;
        public ReqConnect ()
        {
            bSubMessageFlag = false;
        }
    }
}
namespace WELRIFEN.TCP_TP
{
    /// <summary>
    /// Encodes an optional ID followed by a single unsigned 32-bit errorCode.
    /// </summary>
    internal sealed class AnsConnect: XDR.IMessage
    {
        public override int GetID () {return nMsgID;}
        public override string GetName () {return "AnsConnect";}

        public override int GetLength ()
        {
            int iLength_ = 0;

            if ( bSubMessageFlag == false ) iLength_ += XDR.Translator.Serializer.GetIntLength ( nMsgID );
            // errorCode is always counted, even as a sub-message, because Save always writes it.
            iLength_ += XDR.Translator.Serializer.GetUIntLength ( errorCode );

            return  iLength_;
        }

        /** Write message object to a stream.

            @param stream
            Writable stream.
        */
        public override void Save ( BinaryWriter stream )
        {
            if ( bSubMessageFlag == false ) stream.Write(IPAddress.HostToNetworkOrder ( nMsgID ));
            XDR.Translator.Serializer.SaveUInt ( stream, errorCode );
        }

        /** Read message object from a stream.

            @param stream
            Readable stream.
        */
        public override void Load ( BinaryReader stream )
        {
            if ( bSubMessageFlag == false )
            {
                int nMsgRead_ = IPAddress.NetworkToHostOrder ( stream.ReadInt32() );
                if ( nMsgRead_ != nMsgID )
                {
                    throw new XDR.XDRException ( "AnsConnect.Load() - Invalid message identifier" );
                }
            }
// Read after the ID check, in the same position where Save writes it.
errorCode = XDR.Translator.Serializer.LoadUInt ( stream  );
        }
        public override void SetSubMessageFlag ( bool bSubMessageFlag )
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        public override bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        public const int nMsgID = 25546842;
        public UInt32 errorCode;

        private bool bSubMessageFlag;
        public AnsConnect ()
        {
            bSubMessageFlag = false;
        }
    }
}
namespace WELRIFEN.TCP_TP
{
    /// <summary>
    /// Carries two byte lists, n and e. Each has its own count prefix, so their lengths can differ.
    /// </summary>
    internal sealed class ReqSecureConnect: XDR.IMessage
    {
        public override int GetID () {return nMsgID;}
        public override string GetName () {return "ReqSecureConnect";}

        public override int GetLength ()
        {
            int iLength_ = 0;

            if ( bSubMessageFlag == false ) iLength_ += XDR.Translator.Serializer.GetIntLength ( nMsgID );
            // The 4 accounts for the count prefix that Save writes before the bytes of n. The
            // per-byte size comes from the serializer, not a fixed 1. With n holding 3 bytes, the
            // total gains 4 plus three GetByteLength results.
            iLength_ += 4;
            foreach ( byte nIndex_ in n ) iLength_ += XDR.Translator.Serializer.GetByteLength ( nIndex_ );
            iLength_ += 4;
            foreach ( byte nIndex_ in e ) iLength_ += XDR.Translator.Serializer.GetByteLength ( nIndex_ );

            return  iLength_;
        }

        /** Write message object to a stream.

            @param stream
            Writable stream.
        */
        public override void Save ( BinaryWriter stream )
        {
            if ( bSubMessageFlag == false ) stream.Write(IPAddress.HostToNetworkOrder ( nMsgID ));
            // Load uses this count as its loop bound, so the bytes of n must follow directly.
            stream.Write ( IPAddress.HostToNetworkOrder ( n.Count ) );
            foreach ( byte nIndex_ in n )
            {
                XDR.Translator.Serializer.SaveByte ( stream, nIndex_ );
            }
            stream.Write ( IPAddress.HostToNetworkOrder ( e.Count ) );
            foreach ( byte nIndex_ in e )
            {
                XDR.Translator.Serializer.SaveByte ( stream, nIndex_ );
            }
        }

        /** Read message object from a stream.

            @param stream
            Readable stream.
        */
        public override void Load ( BinaryReader stream )
        {
            if ( bSubMessageFlag == false )
            {
                int nMsgRead_ = IPAddress.NetworkToHostOrder ( stream.ReadInt32() );
                if ( nMsgRead_ != nMsgID )
                {
                    throw new XDR.XDRException ( "ReqSecureConnect.Load() - Invalid message identifier" );
                }
            }
            // Clearing first makes Load replace the list rather than append to it when an instance
            // is reused. A count of zero or a negative count leaves the list empty, because the
            // loop body never runs.
            n.Clear ();
            int nUpperBound_ = IPAddress.NetworkToHostOrder ( stream.ReadInt32() );
            for ( int nIndex_ = 0; nIndex_ < nUpperBound_; ++nIndex_ )
            {
                byte nLoadTmpVariable = XDR.Translator.Serializer.LoadByte ( stream );
                n .Add ( nLoadTmpVariable );
            }
            e.Clear ();
            // The second count is read only after all bytes of n. A wrong count for n therefore
            // shifts every later field.
            int nUpperBound_1 = IPAddress.NetworkToHostOrder ( stream.ReadInt32() );
            for ( int nIndex_ = 0; nIndex_ < nUpperBound_1; ++nIndex_ )
            {
                byte nLoadTmpVariable = XDR.Translator.Serializer.LoadByte ( stream );
                e .Add ( nLoadTmpVariable );
            }
        }
        public override void SetSubMessageFlag ( bool bSubMessageFlag )
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        public override bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        public const int nMsgID = 238636794;
        public List<byte> n = new List<byte>();
        public List<byte> e = new List<byte>();

        private bool bSubMessageFlag;
        public ReqSecureConnect ()
        {
            bSubMessageFlag = false;
        }
    }
}
namespace WELRIFEN.TCP_TP
{
    /// <summary>
    /// Holds three count-prefixed byte lists followed by an unsigned errorCode, in that fixed
    /// order.
    /// </summary>
    internal sealed class AnsSecureConnect: XDR.IMessage
    {
        public override int GetID () {return nMsgID;}
        public override string GetName () {return "AnsSecureConnect";}

        public override int GetLength ()
        {
            int iLength_ = 0;

            if ( bSubMessageFlag == false ) iLength_ += XDR.Translator.Serializer.GetIntLength ( nMsgID );
            iLength_ += 4;
            foreach ( byte nIndex_ in IV ) iLength_ += XDR.Translator.Serializer.GetByteLength ( nIndex_ );
            iLength_ += 4;
            foreach ( byte nIndex_ in Key_Cipher ) iLength_ += XDR.Translator.Serializer.GetByteLength ( nIndex_ );
            iLength_ += 4;
            foreach ( byte nIndex_ in Key_SHA1 ) iLength_ += XDR.Translator.Serializer.GetByteLength ( nIndex_ );
            // errorCode comes last on the wire, after the three lists, and is counted regardless
            // of the sub-message flag.
            iLength_ += XDR.Translator.Serializer.GetUIntLength ( errorCode );

            return  iLength_;
        }

        /** Write message object to a stream.

            @param stream
            Writable stream.
        */
        public override void Save ( BinaryWriter stream )
        {
            if ( bSubMessageFlag == false ) stream.Write(IPAddress.HostToNetworkOrder ( nMsgID ));
            stream.Write ( IPAddress.HostToNetworkOrder ( IV.Count ) );
            foreach ( byte nIndex_ in IV )
            {
                XDR.Translator.Serializer.SaveByte ( stream, nIndex_ );
            }
            stream.Write ( IPAddress.HostToNetworkOrder ( Key_Cipher.Count ) );
            foreach ( byte nIndex_ in Key_Cipher )
            {
                XDR.Translator.Serializer.SaveByte ( stream, nIndex_ );
            }
            stream.Write ( IPAddress.HostToNetworkOrder ( Key_SHA1.Count ) );
            foreach ( byte nIndex_ in Key_SHA1 )
            {
                XDR.Translator.Serializer.SaveByte ( stream, nIndex_ );
            }
            XDR.Translator.Serializer.SaveUInt ( stream, errorCode );
        }

        /** Read message object from a stream.

            @param stream
            Readable stream.
        */
        public override void Load ( BinaryReader stream )
        {
            if ( bSubMessageFlag == false )
            {
                int nMsgRead_ = IPAddress.NetworkToHostOrder ( stream.ReadInt32() );
                if ( nMsgRead_ != nMsgID )
                {
                    throw new XDR.XDRException ( "AnsSecureConnect.Load() - Invalid message identifier" );
                }
            }
            // Uses the same clear-then-fill pattern as the other lists. errorCode is read only
            // after the bytes of Key_SHA1.
            IV.Clear ();
            int nUpperBound_ = IPAddress.NetworkToHostOrder ( stream.ReadInt32() );
            for ( int nIndex_ = 0; nIndex_ < nUpperBound_; ++nIndex_ )
            {
                byte nLoadTmpVariable = XDR.Translator.Serializer.LoadByte ( stream );
                IV .Add ( nLoadTmpVariable );
            }
            Key_Cipher.Clear ();
            int nUpperBound_1 = IPAddress.NetworkToHostOrder ( stream.ReadInt32() );
            for ( int nIndex_ = 0; nIndex_ < nUpperBound_1; ++nIndex_ )
            {
                byte nLoadTmpVariable = XDR.Translator.Serializer.LoadByte ( stream );
                Key_Cipher .Add ( nLoadTmpVariable );
            }
            Key_SHA1.Clear ();
            int nUpperBound_2 = IPAddress.NetworkToHostOrder ( stream.ReadInt32() );
            for ( int nIndex_ = 0; nIndex_ < nUpperBound_2; ++nIndex_ )
            {
                byte nLoadTmpVariable = XDR.Translator.Serializer.LoadByte ( stream );
                Key_SHA1 .Add ( nLoadTmpVariable );
            }errorCode = XDR.Translator.Serializer.LoadUInt ( stream  );
        }
        public override void SetSubMessageFlag ( bool bSubMessageFlag )
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        public override bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        public const int nMsgID = 170189178;
        public List<byte> IV = new List<byte>();
        public List<byte> Key_Cipher = new List<byte>();
        public List<byte> Key_SHA1 = new List<byte>();
        public UInt32 errorCode;

        private bool bSubMessageFlag;
        public AnsSecureConnect ()
        {
            bSubMessageFlag = false;
        }
    }
}
namespace WELRIFEN
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;


    ///TCPトランスポートヘッダー
    internal class TcpTransportHeader
    {
        /// <summary>
        /// Length of the payload that follows. It is stored as unsigned but written through an int
        /// cast, which keeps all 32 bits.
        /// </summary>
        public UInt32 payloadLength;
        public UInt16 sequence;
        public Byte flag;

        /// コンストラクタ
        public TcpTransportHeader()
        {
        }


        /// <summary>
        /// Sums the field sizes, 4 + 2 + 1 = 7 bytes. This is also exactly what Save writes and
        /// Load reads.
        /// </summary>
        public static UInt32 GetHeaderSize()
        {
            UInt32 nLength = 0;
            nLength += sizeof(UInt32);	// PayloadLength
            nLength += sizeof(UInt16);	// Sequence
            nLength += sizeof(Byte); // Flag
            return nLength;
        }

        /// ライター保存関数
        public bool Save(WELRIFENMemory welrifenMemory)
        {
            // The header is built in a private MemoryStream first, then copied into the
            // WELRIFENMemory in one Write call.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            {
                // Casting to int before HostToNetworkOrder reinterprets values above int.MaxValue
                // bitwise. For example, 0x80000000 still goes out as bytes 80 00 00 00, and Load
                // casts it back to the same UInt32.
                writer.Write(IPAddress.HostToNetworkOrder((int)payloadLength));
                writer.Write(IPAddress.HostToNetworkOrder((Int16)sequence));
                writer.Write(flag);
            }
            writer.Flush();

            // GetBuffer returns the internal array, which may be longer than the data, so
            // stream.Length limits the copy to the 7 written bytes. The writer is closed whatever
            // the write returns.
            bool ret = welrifenMemory.Write(stream.GetBuffer(), (uint)stream.Length);
            writer.Close();            
            return ret;
        }

        /// ライター読み込み関数
        public bool Load(BinaryReader binaryReader)
        {
            {
                // Reverses Save: it reads the raw value, reinterprets it as signed for
                // NetworkToHostOrder, then casts back to get the original unsigned value. Load
                // always returns true, and a stream that is too short surfaces as an exception
                // from BinaryReader.
                payloadLength = (UInt32)IPAddress.NetworkToHostOrder((Int32)binaryReader.ReadUInt32());
                sequence = (UInt16)IPAddress.NetworkToHostOrder((Int16)binaryReader.ReadUInt16());
                flag = binaryReader.ReadByte();
            }
            return true;
        }
    }
}
