/*
 * Abstract base for XDR messages: identity, encoded length, saving to and loading from a stream,
 * and the sub-message flag that Serializer toggles.
 */
using System.IO;

namespace XDR
{
    public abstract class IMessage
    {
        public abstract int GetID();

        public abstract string GetName();

        public abstract int GetLength();

        public abstract void Save(BinaryWriter Stream);

        public abstract void Load(BinaryReader Stream);

        public abstract void SetSubMessageFlag(bool bSubMsgFlag);

        public abstract bool GetSubMessageFlag();
    }
}
