/*
 * Exception type that carries only a message string, which it passes to the base Exception.
 */
using System;

namespace XDR
{
    /// <summary>
    /// XDR异常错误类<see cref="XDRException"/>
    /// </summary>
    public class XDRException : Exception
    {
        public XDRException(string msg) : base(msg) { }
    }
}
