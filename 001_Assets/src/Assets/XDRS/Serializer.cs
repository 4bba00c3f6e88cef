/*
 * Encodes and decodes primitive values, arrays, length-prefixed strings and nested messages to and
 * from binary streams in big-endian (network) byte order. Each type has a Get...Length method that
 * returns exactly the number of bytes the matching Save... writes, so callers can size a message
 * before writing it. The matching Load... reads the same layout back in the same order. Array
 * overloads loop over the scalar version and write no element count, so the reader must already
 * know the count and pass an array of that size. Strings carry a 4-byte big-endian byte count,
 * zero for null or empty, followed by the encoded bytes. Message methods hand the stream to the
 * message itself, with its sub-message flag set to true for the duration of the call.
 */
using System;
using System.Net;
using System.IO;
using System.Text;

namespace XDR.Translator
{
    /// <summary>
    /// XDR序列化类
    /// 定义了八进制的编码格式和解码格式, 可以建立XPN消息序列化解码工具
    /// </summary>
    public sealed class Serializer
    {
        /// <summary>
        /// Every member is static; the public constructor allows instances but they hold no state.
        /// </summary>
        public Serializer() { }

        #region Boolean
        /// <summary>
        /// 获取布尔型变量长度
        /// </summary>
        /// <param name="b">布尔型变量数据</param>
        /// <returns>长度</returns>
        public static int GetBooleanLength(bool b)
        {
            // The value is ignored; BinaryWriter.Write(bool) always writes one byte.
            return 1;
        }

        /// <summary>
        /// 获取布尔型变量长度
        /// </summary>
        /// <param name="b">布尔型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetBooleanLength(bool[] b)
        {
            // One byte per element and no count prefix, so 5 elements give 5; a null array throws
            // NullReferenceException on Length.
            return 1 * b.Length;
        }

        /// <summary>
        /// 布尔型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="b">布尔型变量数据</param>
        public static void SaveBoolean(BinaryWriter stream, bool b)
        {

            // BinaryWriter writes true as 1 and false as 0, and a single byte needs no byte-order
            // conversion.
            stream.Write(b);
        }

        /// <summary>
        /// 布尔型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="b">布尔型变量数组数据</param>
        public static void SaveBoolean(BinaryWriter stream, bool[] b)
        {
            // Elements are written back to back with no length, so LoadBoolean(stream, bool[])
            // needs an array already sized to the same count.
            for (int i = 0; i < b.Length; i++)
            {
                SaveBoolean(stream, b[i]);
            }
        }

        /// <summary>
        /// 布尔型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>布尔型变量数据</returns>
        public static bool LoadBoolean(BinaryReader stream)
        {
            // ReadBoolean returns true for any non-zero byte, so a stream holding 2 also loads as
            // true.
            return stream.ReadBoolean();
        }

        /// <summary>
        /// 布尔型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="b">布尔型变量数组数据</param>
        public static void LoadBoolean(BinaryReader stream, bool[] b)
        {
            // Fills the caller's array in place; its length decides how many bytes are read, and
            // an empty array reads nothing.
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = LoadBoolean(stream);
            }
        }
        #endregion

        #region Char
        /// <summary>
        /// 获取字符型变量长度
        /// </summary>
        /// <param name="c">字符型变量数据</param>
        /// <returns>长度</returns>
        public static int GetCharLength(char c)
        {
            // A char is always 2 bytes, one UTF-16 code unit, whatever its value.
            return 2;
        }

        /// <summary>
        /// 获取字符型变量长度
        /// </summary>
        /// <param name="c">字符型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetCharLength(char[] c)
        {
            // Counts UTF-16 code units, so a surrogate pair counts as two elements and 4 bytes.
            return 2 * c.Length;
        }

        /// <summary>
        /// 字符型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="c">字符型变量数据</param>
        public static void SaveChar(BinaryWriter stream, char c)
        {
            // The cast to short keeps all 16 bits in the default unchecked context, and
            // HostToNetworkOrder puts the high byte first: 'A' (0x0041) is written as 0x00 then
            // 0x41.
            stream.Write(IPAddress.HostToNetworkOrder((short)c));
        }

        /// <summary>
        /// 字符型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="c">字符型变量数组数据</param>
        public static void SaveChar(BinaryWriter stream, char[] c)
        {
            for (int i = 0; i < c.Length; i++)
            {
                SaveChar(stream, c[i]);
            }
        }

        /// <summary>
        /// 字符型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>字符型变量数据</returns>
        public static char LoadChar(BinaryReader stream)
        {
            // Reverses SaveChar: BinaryReader reads the two bytes little-endian, and on a
            // little-endian host NetworkToHostOrder swaps them back before the 16 bits are
            // reinterpreted as a char.
            return (char)IPAddress.NetworkToHostOrder(stream.ReadInt16());
        }

        /// <summary>
        /// 字符型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="c">字符型变量数组数据</param>
        public static void LoadChar(BinaryReader stream, char[] c)
        {
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = LoadChar(stream);
            }
        }
        #endregion

        #region Byte
        /// <summary>
        /// 获取字节型变量长度
        /// </summary>
        /// <param name="b">字节型变量数据</param>
        /// <returns>长度</returns>
        public static int GetByteLength(byte b)
        {
            // Fixed at one byte; the value is ignored.
            return 1;
        }

        /// <summary>
        /// 获取字节型变量长度
        /// </summary>
        /// <param name="b">字节型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetByteLength(byte[] b)
        {
            // Equal to the array length.
            return 1 * b.Length;
        }

        /// <summary>
        /// 字节型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="b">字节型变量数据</param>
        public static void SaveByte(BinaryWriter stream, byte b)
        {
            // A single byte needs no byte-order conversion.
            stream.Write(b);
        }

        /// <summary>
        /// 字节型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="b">字节型变量数组数据</param>
        public static void SaveByte(BinaryWriter stream, byte[] b)
        {
            // Writing byte by byte gives the same bytes as writing the array in one call, with no
            // count prefix.
            for (int i = 0; i < b.Length; i++)
            {
                SaveByte(stream, b[i]);
            }
        }

        /// <summary>
        /// 字节型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>字节型变量数据</returns>
        public static byte LoadByte(BinaryReader stream)
        {
            // ReadByte throws EndOfStreamException once the stream is exhausted.
            return stream.ReadByte();
        }

        /// <summary>
        /// 字节型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="b">字节型变量数组数据</param>
        public static void LoadByte(BinaryReader stream, byte[] b)
        {
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = LoadByte(stream);
            }
        }
        #endregion

        #region SByte
        /// <summary>
        /// 获取字节型变量长度
        /// </summary>
        /// <param name="b">字节型变量数据</param>
        /// <returns>长度</returns>
        public static int GetSByteLength(sbyte b)
        {
            // Fixed at one byte; the value is ignored.
            return 1;
        }

        /// <summary>
        /// 获取字节型变量长度
        /// </summary>
        /// <param name="b">字节型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetSByteLength(sbyte[] b)
        {
            return 1 * b.Length;
        }

        /// <summary>
        /// 字节型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="b">字节型变量数据</param>
        public static void SaveSByte(BinaryWriter stream, sbyte b)
        {
            // BinaryWriter.Write(sbyte) writes the two's-complement byte, so -1 becomes 0xFF.
            stream.Write(b);
        }

        /// <summary>
        /// 字节型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="b">字节型变量数组数据</param>
        public static void SaveSByte(BinaryWriter stream, sbyte[] b)
        {
            for (int i = 0; i < b.Length; i++)
            {
                SaveSByte(stream, b[i]);
            }
        }

        /// <summary>
        /// 字节型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>字节型变量数据</returns>
        public static sbyte LoadSByte(BinaryReader stream)
        {
            // Reads one byte as signed, so 0xFF comes back as -1.
            return stream.ReadSByte();
        }

        /// <summary>
        /// 字节型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="b">字节型变量数组数据</param>
        public static void LoadSByte(BinaryReader stream, sbyte[] b)
        {
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = LoadSByte(stream);
            }
        }
        #endregion

        #region UShort & Short
        /// <summary>
        /// 获取无符号短整型变量长度
        /// </summary>
        /// <param name="s">无符号短整型变量数据</param>
        /// <returns>长度</returns>
        public static int GetUShortLength(ushort s)
        {
            // Fixed at 2 bytes; the value is ignored.
            return 2;
        }

        /// <summary>
        /// 获取无符号短整型变量长度
        /// </summary>
        /// <param name="s">无符号短整型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetUShortLength(ushort[] s)
        {
            return 2 * s.Length;
        }

        /// <summary>
        /// 无符号短整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="s">无符号短整型变量数据</param>
        public static void SaveUShort(BinaryWriter stream, ushort s)
        {
            // Reinterpreting as short lets the signed HostToNetworkOrder overload swap it: 65535
            // becomes -1 as a short and is written as 0xFF 0xFF, the same 16 bits.
            stream.Write(IPAddress.HostToNetworkOrder((short)s));
        }

        /// <summary>
        /// 无符号短整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="s">无符号短整型变量数组数据</param>
        public static void SaveUShort(BinaryWriter stream, ushort[] s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                SaveUShort(stream, s[i]);
            }
        }

        /// <summary>
        /// 无符号短整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>无符号短整型变量数据</returns>
        public static ushort LoadUShort(BinaryReader stream)
        {
            // The cast back to ushort restores the original value, so the -1 read from 0xFF 0xFF
            // becomes 65535.
            return (ushort)IPAddress.NetworkToHostOrder(stream.ReadInt16());
        }

        /// <summary>
        /// 无符号短整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="s">无符号短整型变量数组数据</param>
        public static void LoadUShort(BinaryReader stream, ushort[] s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                s[i] = LoadUShort(stream);
            }
        }

        /// <summary>
        /// 获取短整型变量长度
        /// </summary>
        /// <param name="s">短整型变量数据</param>
        /// <returns>长度</returns>
        public static int GetShortLength(short s)
        {
            return 2;
        }

        /// <summary>
        /// 获取短整型变量长度
        /// </summary>
        /// <param name="s">短整型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetShortLength(short[] s)
        {
            return 2 * s.Length;
        }

        /// <summary>
        /// 短整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="s">短整型变量数据</param>
        public static void SaveShort(BinaryWriter stream, short s)
        {
            // Big-endian, so 0x1234 is written as 0x12 then 0x34.
            stream.Write(IPAddress.HostToNetworkOrder(s));
        }

        /// <summary>
        /// 短整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="s">短整型变量数组数据</param>
        public static void SaveShort(BinaryWriter stream, short[] s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                SaveShort(stream, s[i]);
            }
        }

        /// <summary>
        /// 短整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>短整型变量数据</returns>
        public static short LoadShort(BinaryReader stream)
        {
            // BinaryReader reads little-endian, so on a little-endian host NetworkToHostOrder's
            // swap turns the bytes 0x12 0x34 back into 0x1234.
            return IPAddress.NetworkToHostOrder(stream.ReadInt16());
        }

        /// <summary>
        /// 短整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="s">短整型变量数组数据</param>
        public static void LoadShort(BinaryReader stream, short[] s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                s[i] = LoadShort(stream);
            }
        }
        #endregion

        #region UInt & Int
        /// <summary>
        /// 获取无符号整型变量长度
        /// </summary>
        /// <param name="n">无符号整型变量数据</param>
        /// <returns>长度</returns>
        public static int GetUIntLength(uint n)
        {
            // Fixed at 4 bytes; the value is ignored.
            return 4;
        }

        /// <summary>
        /// 获取无符号整型变量长度
        /// </summary>
        /// <param name="n">无符号整型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetUIntLength(uint[] n)
        {
            return 4 * n.Length;
        }

        /// <summary>
        /// 无符号整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="n">无符号整型变量数据</param>
        public static void SaveUInt(BinaryWriter stream, uint n)
        {

            // Values above int.MaxValue survive the cast: 0x80000000 becomes int.MinValue and is
            // written as 0x80 0x00 0x00 0x00.
            stream.Write(IPAddress.HostToNetworkOrder((int)n));
        }

        /// <summary>
        /// 无符号整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="n">无符号整型变量数组数据</param>
        public static void SaveUInt(BinaryWriter stream, uint[] n)
        {
            for (int i = 0; i < n.Length; i++)
            {
                SaveUInt(stream, n[i]);
            }
        }

        /// <summary>
        /// 无符号整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>无符号整型变量数据</returns>
        public static uint LoadUInt(BinaryReader stream)
        {
            // Casting back to uint turns int.MinValue into 0x80000000 again.
            return (uint)IPAddress.NetworkToHostOrder(stream.ReadInt32());
        }

        /// <summary>
        /// 无符号整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="n">无符号整型变量数组数据</param>
        public static void LoadUInt(BinaryReader stream, uint[] n)
        {
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = LoadUInt(stream);
            }
        }

        /// <summary>
        /// 获取有符号整型变量长度
        /// </summary>
        /// <param name="n">有符号整型变量数据</param>
        /// <returns>长度</returns>
        public static int GetIntLength(int n)
        {
            return 4;
        }

        /// <summary>
        /// 获取有符号整型变量长度
        /// </summary>
        /// <param name="n">有符号整型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetIntLength(int[] n)
        {
            return 4 * n.Length;
        }

        /// <summary>
        /// 有符号整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="n">有符号整型变量数据</param>
        public static void SaveInt(BinaryWriter stream, int n)
        {
            // Four bytes, most significant first, so 1 is written as 0x00 0x00 0x00 0x01.
            stream.Write(IPAddress.HostToNetworkOrder(n));
        }

        /// <summary>
        /// 有符号整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="n">有符号整型变量数组数据</param>
        public static void SaveInt(BinaryWriter stream, int[] n)
        {
            for (int i = 0; i < n.Length; i++)
            {
                SaveInt(stream, n[i]);
            }
        }

        /// <summary>
        /// 有符号整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>有符号整型变量数据</returns>
        public static int LoadInt(BinaryReader stream)
        {
            // ReadInt32 throws EndOfStreamException if fewer than four bytes remain.
            return IPAddress.NetworkToHostOrder(stream.ReadInt32());
        }

        /// <summary>
        /// 有符号整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="n">有符号整型变量数组数据</param>
        public static void LoadInt(BinaryReader stream, int[] n)
        {
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = LoadInt(stream);
            }
        }
        #endregion

        #region ULong & Long
        /// <summary>
        /// 获取无符号长整型变量长度
        /// </summary>
        /// <param name="l">无符号长整型变量数据</param>
        /// <returns>长度</returns>
        public static int GetULongLength(ulong l)
        {
            // Fixed at 8 bytes; the value is ignored.
            return 8;
        }

        /// <summary>
        /// 获取无符号长整型变量长度
        /// </summary>
        /// <param name="l">无符号长整型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetULongLength(ulong[] l)
        {
            return 8 * l.Length;
        }

        /// <summary>
        /// 无符号长整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="l">无符号长整型变量数据</param>
        public static void SaveULong(BinaryWriter stream, ulong l)
        {
            // Same reinterpretation as SaveUInt at 64 bits: ulong.MaxValue becomes -1 and is
            // written as eight 0xFF bytes.
            stream.Write(IPAddress.HostToNetworkOrder((long)l));
        }

        /// <summary>
        /// 无符号长整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="l">无符号长整型变量数组数据</param>
        public static void SaveULong(BinaryWriter stream, ulong[] l)
        {
            for (int i = 0; i < l.Length; i++)
            {
                SaveULong(stream, l[i]);
            }
        }

        /// <summary>
        /// 无符号长整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>无符号长整型变量数据</returns>
        public static ulong LoadULong(BinaryReader stream)
        {
            // Reinterpreted back, so the -1 read from eight 0xFF bytes returns as ulong.MaxValue.
            return (ulong)IPAddress.NetworkToHostOrder(stream.ReadInt64());
        }

        /// <summary>
        /// 无符号长整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="l">无符号长整型变量数组数据</param>
        public static void LoadULong(BinaryReader stream, ulong[] l)
        {
            for (int i = 0; i < l.Length; i++)
            {
                l[i] = LoadULong(stream);
            }
        }

        /// <summary>
        /// 获取长整型变量长度
        /// </summary>
        /// <param name="l">长整型变量数据</param>
        /// <returns>长度</returns>
        public static int GetLongLength(long l)
        {
            return 8;
        }

        /// <summary>
        /// 获取长整型变量长度
        /// </summary>
        /// <param name="l">长整型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetLongLength(long[] l)
        {
            return 8 * l.Length;
        }

        /// <summary>
        /// 长整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="l">长整型变量数据</param>
        public static void SaveLong(BinaryWriter stream, long l)
        {
            // Eight bytes, most significant first.
            stream.Write(IPAddress.HostToNetworkOrder(l));
        }

        /// <summary>
        /// 长整型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="l">长整型变量数组数据</param>
        public static void SaveLong(BinaryWriter stream, long[] l)
        {
            for (int i = 0; i < l.Length; i++)
            {
                SaveLong(stream, l[i]);
            }
        }

        /// <summary>
        /// 长整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>长整型变量数据</returns>
        public static long LoadLong(BinaryReader stream)
        {
            return IPAddress.NetworkToHostOrder(stream.ReadInt64());
        }

        /// <summary>
        /// 长整型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="l">长整型变量数组数据</param>
        public static void LoadLong(BinaryReader stream, long[] l)
        {
            for (int i = 0; i < l.Length; i++)
            {
                l[i] = LoadLong(stream);
            }
        }
        #endregion

        #region Float & Double
        /// <summary>
        /// 获取单精度浮点型变量长度
        /// </summary>
        /// <param name="f">单精度浮点型变量数据</param>
        /// <returns>长度</returns>
        public static int GetFloatLength(float f)
        {
            // Fixed at 4 bytes, the size of an IEEE 754 single.
            return 4;
        }

        /// <summary>
        /// 获取单精度浮点型变量长度
        /// </summary>
        /// <param name="f">单精度浮点型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetFloatLength(float[] f)
        {
            return 4 * f.Length;
        }

        /// <summary>
        /// 单精度浮点型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="f">单精度浮点型变量数据</param>
        public static void SaveFloat(BinaryWriter stream, float f)
        {
            // BitConverter.GetBytes returns the bytes in host order, as reported by
            // BitConverter.IsLittleEndian.
            byte[] tempByte = BitConverter.GetBytes(f);
            // On a little-endian host the reversal gives big-endian order, matching the integer
            // methods: 1.0f (0x3F800000) is written as 0x3F 0x80 0x00 0x00.
            Array.Reverse(tempByte);
            stream.Write(tempByte);
        }

        /// <summary>
        /// 单精度浮点型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="f">单精度浮点型变量数组数据</param>
        public static void SaveFloat(BinaryWriter stream, float[] f)
        {
            for (int i = 0; i < f.Length; i++)
            {
                SaveFloat(stream, f[i]);
            }
        }

        /// <summary>
        /// 单精度浮点型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>单精度浮点型变量数据</returns>
        public static float LoadFloat(BinaryReader stream)
        {
            // At the end of the stream ReadBytes returns fewer than 4 bytes instead of throwing,
            // and ToSingle then throws ArgumentException on the short array.
            byte[] tempByte = stream.ReadBytes(4);
            // Undoes the reversal made by SaveFloat so BitConverter sees host order again.
            Array.Reverse(tempByte);
            return BitConverter.ToSingle(tempByte, 0);
        }

        /// <summary>
        /// 单精度浮点型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="f">单精度浮点型变量数组数据</param>
        public static void LoadFloat(BinaryReader stream, float[] f)
        {
            for (int i = 0; i < f.Length; i++)
            {
                f[i] = LoadFloat(stream);
            }
        }

        /// <summary>
        /// 获取双精度浮点型变量长度
        /// </summary>
        /// <param name="d">双精度浮点型变量数据</param>
        /// <returns>长度</returns>
        public static int GetDoubleLength(double d)
        {
            // Fixed at 8 bytes, the size of an IEEE 754 double.
            return 8;
        }

        /// <summary>
        /// 获取双精度浮点型变量长度
        /// </summary>
        /// <param name="d">双精度浮点型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetDoubleLength(double[] d)
        {
            return 8 * d.Length;
        }

        /// <summary>
        /// 双精度浮点型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="d">双精度浮点型变量数据</param>
        public static void SaveDouble(BinaryWriter stream, double d)
        {
            // Same reversal as SaveFloat: 1.0 (0x3FF0000000000000) is written as 0x3F 0xF0
            // followed by six zero bytes.
            byte[] tempByte = BitConverter.GetBytes(d);
            Array.Reverse(tempByte);
            stream.Write(tempByte);
        }

        /// <summary>
        /// 双精度浮点型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="d">双精度浮点型变量数组数据</param>
        public static void SaveDouble(BinaryWriter stream, double[] d)
        {
            for (int i = 0; i < d.Length; i++)
            {
                SaveDouble(stream, d[i]);
            }
        }

        /// <summary>
        /// 双精度浮点型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>双精度浮点型变量数据</returns>
        public static double LoadDouble(BinaryReader stream)
        {
            byte[] tempByte = stream.ReadBytes(8);
            Array.Reverse(tempByte);
            return BitConverter.ToDouble(tempByte, 0);
        }

        /// <summary>
        /// 双精度浮点型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="d">双精度浮点型变量数组数据</param>
        public static void LoadDouble(BinaryReader stream, double[] d)
        {
            for (int i = 0; i < d.Length; i++)
            {
                d[i] = LoadDouble(stream);
            }
        }
        #endregion

        #region String
        /// <summary>
        /// 获取字符串型变量长度
        /// </summary>
        /// <param name="strValue">字符串型变量数据</param>
        /// <returns>长度</returns>
        public static int GetStringLength(string strValue)
        {
            // An empty encoding name selects Encoding.Default in the two-argument overload.
            return GetStringLength(strValue, string.Empty);
        }

        /// <summary>
        /// 获取指定编码字符串型变量长度
        /// </summary>
        /// <param name="strValue">字符串型变量数据</param>
        /// <param name="encodingType">字符串编码类型</param>
        /// <returns>长度</returns>
        public static int GetStringLength(string strValue, string encodingType)
        {
            // Null and empty strings cost only the 4-byte prefix, matching SaveString, which
            // writes a zero count and no payload.
            if ((strValue == null) || (strValue.Length == 0))
            {
                return 4;
            }

            int length;
            // Counts encoded bytes, not characters: "abc" gives 4 + 3 = 7 in a single-byte or
            // UTF-8 encoding, while "é" in UTF-8 gives 4 + 2 = 6. Encoding.Default differs between
            // .NET runtimes, so writer and reader must agree on it.
            if (encodingType.Length == 0)
            {
                length = 4 + Encoding.Default.GetBytes(strValue).Length;
                return length;

            }
            else
            {
                // Encoding.GetEncoding throws ArgumentException for a name it does not know.
                length = 4 + Encoding.GetEncoding(encodingType).GetBytes(strValue).Length;
                return length;
            }
        }

        /// <summary>
        /// 获取字符串型变量数组长度
        /// </summary>
        /// <param name="strValue">字符串型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetStringLength(string[] strValue)
        {
            return GetStringLength(strValue, string.Empty);
        }

        /// <summary>
        /// 获取指定编码字符串型变量数组长度
        /// </summary>
        /// <param name="strValue">字符串型变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetStringLength(string[] strValue, string encodingType)
        {
            // Sums each element's 4-byte prefix and its encoded bytes: { null, "ab" } in a
            // single-byte encoding gives 4 + (4 + 2) = 10, and an empty array gives 0.
            int tempLength = 0;
            for (int i = 0; i < strValue.Length; i++)
            {
                int length = 4;
                if ((strValue[i] == null) || (strValue[i].Length == 0))
                {
                    tempLength += length;
                }
                else if (encodingType.Length == 0)
                {
                    tempLength += Encoding.Default.GetBytes(strValue[i]).Length + length;
                }
                else
                {
                    tempLength += Encoding.GetEncoding(encodingType).GetBytes(strValue[i]).Length + length;
                }
            }
            return tempLength;
        }

        /// <summary>
        /// 字符串型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="strValue">字符串型变量数据</param>
        public static void SaveString(BinaryWriter stream, string strValue)
        {
            SaveString(stream, strValue, string.Empty);
        }

        /// <summary>
        /// 字符串型变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="strValue">字符串型变量数据</param>
        /// <param name="encodingType">字符串编码类型</param>
        public static void SaveString(BinaryWriter stream, string strValue, string encodingType)
        {
            // Null and empty strings are written as a zero byte count with no payload.
            if ((strValue == null) || (strValue.Length == 0))
            {
                // Write(int) with 0 produces four zero bytes, which are the same in either byte
                // order, so no conversion is needed.
                stream.Write(0);
                return;
            }

            if (encodingType.Length == 0)
            {
                // Writes the encoded byte count in big-endian, then the bytes from the same
                // encoding; the reader uses the count to know where the string ends.
                stream.Write(IPAddress.HostToNetworkOrder(Encoding.Default.GetBytes(strValue).Length));
                stream.Write(Encoding.Default.GetBytes(strValue));
            }
            else
            {
                // Same layout with the named encoding, and the reading side must pass the same
                // name.
                stream.Write(IPAddress.HostToNetworkOrder(Encoding.GetEncoding(encodingType).GetBytes(strValue).Length));
                stream.Write(Encoding.GetEncoding(encodingType).GetBytes(strValue));
            }
        }

        /// <summary>
        /// 字符串型变量数组输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="strValue">字符串型变量数组数据</param>
        public static void SaveString(BinaryWriter stream, string[] strValue)
        {
            SaveString(stream, strValue, string.Empty);
        }

        /// <summary>
        /// 字符串型变量数组输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="strValue">字符串型变量数组数据</param>
        /// <param name="encodingType">字符串编码类型</param>
        public static void SaveString(BinaryWriter stream, string[] strValue, string encodingType)
        {
            // Each element gets its own prefix and no element count is written, so the reader must
            // size its array in advance.
            for (int i = 0; i < strValue.Length; i++)
            {
                // A null element is written as only the zero prefix.
                if ((strValue[i] == null) || (strValue.Length == 0))
                {
                    stream.Write(0);
                }
                else if (encodingType.Length == 0)
                {
                    stream.Write(IPAddress.HostToNetworkOrder(Encoding.Default.GetBytes(strValue[i]).Length));
                    stream.Write(Encoding.Default.GetBytes(strValue[i]));
                }
                else
                {
                    stream.Write(IPAddress.HostToNetworkOrder(Encoding.GetEncoding(encodingType).GetBytes(strValue[i]).Length));
                    stream.Write(Encoding.GetEncoding(encodingType).GetBytes(strValue[i]));
                }
            }
        }

        /// <summary>
        /// 字符串型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <returns>字符串变量数据</returns>
        public static string LoadString(BinaryReader stream)
        {
            return LoadString(stream, string.Empty);
        }

        /// <summary>
        /// 字符串型变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="encodingType">字符串编码类型</param>
        /// <returns>字符串变量数据</returns>
        public static string LoadString(BinaryReader stream, string encodingType)
        {
            // The 4-byte count is read big-endian; a zero or negative count reads no payload and
            // returns string.Empty, so a null saved by SaveString loads as an empty string.
            int length = IPAddress.NetworkToHostOrder(stream.ReadInt32());

            if (length > 0)
            {
                // The count is capped at what the stream actually holds, so a string cut off at
                // the end of the stream decodes from fewer bytes.
                byte[] temp = ReadStringBytes(stream, length);

                if (encodingType.Length == 0)
                {
                    return Encoding.Default.GetString(temp);

                }
                else
                {
                    return Encoding.GetEncoding(encodingType).GetString(temp);

                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 字符串型变量数组输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="strValue">字符串变量数组数据</param>
        public static void LoadString(BinaryReader stream, string[] strValue)
        {
            LoadString(stream, strValue, string.Empty);
        }

        /// <summary>
        /// 字符串型变量数组输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="strValue">字符串变量数组数据</param>
        /// <param name="encodingType">字符串编码类型</param>
        public static void LoadString(BinaryReader stream, string[] strValue, string encodingType)
        {
            // Reads one prefixed string per array slot and overwrites whatever the slot held.
            for (int i = 0; i < strValue.Length; i++)
            {
                int length = IPAddress.NetworkToHostOrder(stream.ReadInt32());

                if (length > 0)
                {
                    byte[] temp = ReadStringBytes(stream, length);

                    if (encodingType.Length == 0)
                    {
                        strValue[i] = Encoding.Default.GetString(temp);
                    }
                    else
                    {
                        strValue[i] = Encoding.GetEncoding(encodingType).GetString(temp);
                    }
                }
                else
                {
                    // Unlike the single-string LoadString, a zero count leaves null in the slot,
                    // so null and empty strings both load as null here.
                    strValue[i] = null;
                }
            }
        }

        /// <summary>
        /// 读取字符串字节数据, 长度不超过输入流中实际剩余的数据
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="length">声明的字节长度</param>
        /// <returns>字节数据</returns>
        private static byte[] ReadStringBytes(BinaryReader stream, int length)
        {
            // Returns at most length bytes and never more than the stream still holds, so a large
            // declared count does not by itself allocate a buffer that large.
            Stream baseStream = stream.BaseStream;
            if (baseStream.CanSeek)
            {
                // For seekable streams the remaining count is known: with 10 bytes left and a
                // declared length of 100, only 10 are read.
                long remaining = baseStream.Length - baseStream.Position;
                if (remaining < length)
                {
                    // Math.Max keeps the count at zero when Position lies beyond Length, which
                    // would make remaining negative.
                    length = (int)Math.Max(0L, remaining);
                }
                return stream.ReadBytes(length);
            }

            // A non-seekable stream cannot report what is left, so the payload is collected in
            // chunks of at most 4096 bytes until the declared length is reached or a read returns
            // nothing.
            using (MemoryStream buffer = new MemoryStream())
            {
                int left = length;
                while (left > 0)
                {
                    // A declared length of 10000 reads 4096, then 4096, then 1808 bytes.
                    byte[] chunk = stream.ReadBytes(Math.Min(left, 4096));
                    if (chunk.Length == 0)
                    {
                        break;
                    }
                    buffer.Write(chunk, 0, chunk.Length);
                    left -= chunk.Length;
                }
                return buffer.ToArray();
            }
        }
        #endregion

        #region Message
        /// <summary>
        /// 获取XPN协议消息变量长度
        /// </summary>
        /// <param name="Message">XPN协议消息变量数据</param>
        /// <returns>长度</returns>
        public static int GetMessageLength(IMessage Message)
        {
            // IMessage here resolves to XDR.IMessage because XDR.Translator is nested inside XDR.
            // The flag is true only around GetLength and then put back, so the length reported is
            // the one for the same flag state that SaveMessage writes in.
            bool oldFlag = Message.GetSubMessageFlag();
            Message.SetSubMessageFlag(true);
            int length = Message.GetLength();
            Message.SetSubMessageFlag(oldFlag);
            return length;
        }

        /// <summary>
        /// 获取XPN协议消息变量数组长度
        /// </summary>
        /// <param name="Message">XPN协议消息变量数组数据</param>
        /// <returns>长度</returns>
        public static int GetMessageLength(IMessage[] Message)
        {
            // Sums each element's length using the flag handling above; a null element throws
            // NullReferenceException.
            int length = 0;
            for (int i = 0; i < Message.Length; i++)
            {
                length += GetMessageLength(Message[i]);
            }
            return length;
        }

        /// <summary>
        /// XPN协议消息变量输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="Message">XPN协议消息变量数据</param>
        public static void SaveMessage(BinaryWriter stream, IMessage Message)
        {
            // Keeps the caller's flag value so it can be put back after the save.
            bool oldFlag = Message.GetSubMessageFlag();
            Message.SetSubMessageFlag(true);
            try
            {
                Message.Save(stream);
            }
            finally
            {
                // The finally block restores the flag even if Save throws, leaving the message's
                // own setting as it was.
                Message.SetSubMessageFlag(oldFlag);
            }

        }

        /// <summary>
        /// XPN协议消息变量数组输出函数
        /// </summary>
        /// <param name="stream">输出流</param>
        /// <param name="strValue">XPN协议消息变量数组数据</param>
        public static void SaveMessage(BinaryWriter stream, IMessage[] Message)
        {
            // Messages are written back to back, with no count and no length per message.
            for (int i = 0; i < Message.Length; i++)
            {
                SaveMessage(stream, Message[i]);
            }
        }

        /// <summary>
        /// XPN协议消息变量输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="strValue">XPN协议消息变量数据</param>
        public static void LoadMessage(BinaryReader stream, IMessage Message)
        {
            // Keeps the caller's flag value so it can be put back after the load.
            bool oldFlag = Message.GetSubMessageFlag();
            Message.SetSubMessageFlag(true);
            try
            {
                Message.Load(stream);
            }
            finally
            {
                // The flag is restored even if Load throws partway through the stream.
                Message.SetSubMessageFlag(oldFlag);
            }
        }

        /// <summary>
        /// XPN协议消息变量数组输入函数
        /// </summary>
        /// <param name="stream">输入流</param>
        /// <param name="strValue">XPN协议消息变量数组数据</param>
        public static void LoadMessage(BinaryReader stream, IMessage[] Message)
        {
            // Loads into the caller's existing objects in order; each element must already be a
            // non-null instance, because Load fills it in place and does not create one.
            for (int i = 0; i < Message.Length; i++)
            {
                LoadMessage(stream, Message[i]);
            }
        }
        #endregion
    }
}
