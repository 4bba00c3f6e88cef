using System;
using System.IO;
using System.Net;

using Common;
using WELRIFEN;

namespace XRPC
{
    internal class Utils
    {
        /// <summary>
        /// 4 ID bytes + 1 info byte + 4 function ID + 2 sequence = 11. The 4-byte checksum that
        /// follows is not counted.
        /// </summary>
        public const uint XRPC_HEADER_SIZE		= 11;
        public const string XRPC_ID			    = "XRPC";
        public const uint XRPC_ID_SIZE		    = 4;
        public const string XRPC_RQ_ID			= "R";
        public const string XRPC_AS_ID			= "A";
        public const uint XRPC_BITSET_INFO_SIZE	= 1;
        public const uint XRPC_FUNC_ID_SIZE        = 4;
        public const uint XRPC_SEQNUM_SIZE		= 2;
        public const uint XRPC_CHECKSUM_SIZE		= 4;

        /// <summary>
        /// Info byte layout: bit 7 marks a request, bit 6 asks for an answer, the low 4 bits carry
        /// the call flag, and bits 4-5 stay clear.
        /// </summary>
        public const uint XPRC_RA_BIT				= 0x80;
        public const uint XPRC_NEED2ANSWER_BIT	    = 0x40;
        public const uint XRPC_CALLFLAG_MASK		= 0x0F;	// 4비트 컨디션 비트로서 XRPC 호출 속성

        /// <summary>
        /// Bit p is set for each of the first 8 public fields, nMsgID excluded, whose type is not
        /// int, uint, long, ulong or double. The field count goes from bit 27 up. Example: fields
        /// (int, string) give 0x2 | (2 &lt;&lt; 27) = 0x10000002.
        /// </summary>
        public static uint XrpcCheckSumGenerate(Type type)
        {
            System.Reflection.FieldInfo[] finfos = type.GetFields();

            uint num_msg		= (uint)finfos.Length;
            uint checksum          = 0;
            uint nType           = 0;
            int p                = 0;

            foreach (System.Reflection.FieldInfo finfo in finfos)
            {
                // 메시지가 MessageHeader 의 상속으로 만들어진 경우 nMsgID 필드가 오므로 제외시켜 준다. (1)
                if (finfo.Name == "nMsgID")
                {
                    num_msg--;
                    continue;
                }

                // 최대 필드 타입 체크 갯수 (8)
                if (p >= 8)
                    continue;

                // Fields past the eighth still count toward num_msg but set no type bit.
                Type ntype = finfo.FieldType;
                if (ntype.IsValueType == true)
                    if (ntype.Equals(typeof(System.Int32)) || ntype.Equals(typeof(System.UInt32)) ||
                        ntype.Equals(typeof(System.Int64)) || ntype.Equals(typeof(System.UInt64)) ||
                        ntype.Equals(typeof(System.Double)))

                    {
                        p++;
                        continue;
                    }

                // 파라미터 배치/갯수 체크
                nType = (uint)(1 << p);
                checksum       |= nType;

                p++; // 1 비트 이동
            }

            // 파라미터 갯수 체크 (4)
            checksum |= (num_msg << 27);

            return checksum;
        }

        // 함수 이름 char 스트링을 32비트 정수로 변환.. (서버에서 같은 값이 만들어진다)
        public static uint GetXrpcFunctionNameHashValue(string funcName)
        {
            // Example: "ab" gives 0x61, then (0x61 << 4) + 0x62 = 0x672.
            uint x = 0;
            uint g;

            for (int i = 0; i < funcName.Length; i++)
            {
                x = (x << 4) + funcName[i];
                g = x & 0xF0000000;

                if (g != 0)
                {
                    x ^= g >> 24;
                    x &= ~g;
                }
            }

            // &7FFFFFFF는 UInt32에서 Int32로의 변환을 방지하는 것이며, funcID는 이후에 Int32로 캐스팅된다.
            return  x & 0x7FFFFFFF;
        }

        // XRPC 헤더 어셈블리 (방식 체크)
        public static void AssembleXrpcRequestHeader(BinaryWriter header, uint rpcFuncID, uint seq
            , bool need2Answer, uint flag)
        {
            // XRPC 4 바이트 전송시
            {
                // Each ID char goes through the writer's encoding, which is one byte per char only
                // for an ASCII-compatible encoding.
                string str = Utils.XRPC_ID;
                foreach (char c in str.ToCharArray())
                    header.Write(c);
            }

            // 플레그 조각 처리
            uint flags = 0;

            // RA 비트 삽입 : XRPC 리퀘스트
            flags |= Utils.XPRC_RA_BIT;

            // NEED2ANSWER 비트 삽입
            if (need2Answer)
                flags |= Utils.XPRC_NEED2ANSWER_BIT;
            else
                flags &= ~Utils.XPRC_NEED2ANSWER_BIT;

            // 4 비트 -- Call Flag (암호화, 캐싱, 스트리밍 ..)
            uint _flags = Utils.XRPC_CALLFLAG_MASK & flag;
            flags |= _flags;

            // XRPC 인포메이션 바이트 전송
            header.Write((byte)flags);

            // Function ID and sequence are big-endian. Only the low 16 bits of seq go out, so
            // 65536 is sent as 0.
            header.Write(IPAddress.HostToNetworkOrder((int)rpcFuncID));
            header.Write(IPAddress.HostToNetworkOrder((short)seq));
        }

        // XRPC 헤더 해체
        public static bool DisassembleXrpcHeader(BinaryReader header, out bool isRequest
            , out bool need2Answer, out uint flag, out uint rpcFuncID, out uint seq)
        {
            // XRPC 4 바이트 체크
            {
                // On a mismatch every out value is 0 and the reader stays past the mismatched
                // char. On success exactly 11 bytes are consumed.
                foreach (char c in Utils.XRPC_ID.ToCharArray())
                {
                    if (c != header.ReadChar())
                    {
                        isRequest	= false; // XRPC 어플리케이션 요청 (true), 응답 (false)
                        need2Answer = false;
                        flag		= 0;
                        rpcFuncID	= 0;
                        seq			= 0;
                        return false;
                    }
                }
            }

            // XRPC 인포메이션 바이트 체크
            uint infoByte = header.ReadByte();
            isRequest	= (infoByte & Utils.XPRC_RA_BIT) == Utils.XPRC_RA_BIT? true : false;
            need2Answer = (infoByte & Utils.XPRC_NEED2ANSWER_BIT) == Utils.XPRC_NEED2ANSWER_BIT? true : false;
            flag		= (infoByte & Utils.XRPC_CALLFLAG_MASK);

            rpcFuncID		= (uint)IPAddress.NetworkToHostOrder((int)header.ReadUInt32());
            seq				= (ushort)IPAddress.NetworkToHostOrder((short)header.ReadUInt16());

            return true;
        }

        public static bool IsValidXrpcPacket(BinaryReader header)
        {
            // Checks length and ID without consuming anything; the position is restored on every
            // path.
            long curpos = header.BaseStream.Position;

            // 패킷 조각 모음이 패킷 길이 보다 짧을 경우
            if (header.BaseStream.Length - header.BaseStream.Position < Utils.XRPC_HEADER_SIZE)
                return false;

            // XRPC 4 바이트 체크
            {
                foreach (char c in Utils.XRPC_ID.ToCharArray())
                {
                    if(c != header.ReadChar())
                    {
                        header.BaseStream.Position = curpos;
                        return false;
                    }
                }   
            }

            header.BaseStream.Position = curpos;

            return true;
        }
    }
}
