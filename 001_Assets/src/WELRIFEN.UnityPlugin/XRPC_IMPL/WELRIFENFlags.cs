namespace WELRIFEN
{
    internal enum eWELRIFENFlags : uint
    {
        // a plain stream message: no plug-in command, no broadcast
        XPNT__STREAM = Flag.XPNF_DEFAULT,
    }
}
