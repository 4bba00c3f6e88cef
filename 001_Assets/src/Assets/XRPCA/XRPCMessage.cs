/*
 * Defines the XRPC error codes and the abstract message type returned by registered handlers.
 * Inside namespace XRPC this IMessage is found before the XDR.IMessage brought in by the using
 * directive.
 */
using System.IO;
using XDR.Translator;
using XDR;

namespace XRPC
{
    internal sealed class ErrorCode
    {
        public const uint XRPC_ERROR = 0x100000;            // XRPC错误主类型

        public const uint XRPC_COMMON_ERROR = 0;            // XRPC公共错误子类型
        public const uint XRPC_CALL_ERROR = 0x1000;         // XRPC调用错误子类型
        public const uint XRPC_CORE_ERROR = 0x2000;         // XRPC协议核心错误子类型
        public const uint XRPC_ENCODINGRULES_ERROR = 0x3000;// XRPC消息编码规则错误子类型

        public const uint XRPC_SUCCESS = 0;                 // 成功
        public const uint XRPC_FAILED = 0xFFFFFFFF;         // 失败

        /// <summary>
        /// Evaluates to 0x1002, and XRPCStub.Call returns it when a request's checksum differs from
        /// the registered one. XRPC_COMMON_ERROR and XRPC_SUCCESS are both 0.
        /// </summary>
        public const uint XRPC_CHECKSUM_ERROR = XRPC_CALL_ERROR | 0x0002;// 校验和错误
    }



    /// 异步消息接口
    internal abstract class IMessage
    {
        /// 获取消息名称
        public abstract string GetName();

        /// 获取消息长度
        public abstract int GetLength();

        /// 输出消息数据
        public abstract void Save(BinaryWriter Stream);

        /// 输入消息数据
        public abstract void Load(BinaryReader Stream);
    }
}
