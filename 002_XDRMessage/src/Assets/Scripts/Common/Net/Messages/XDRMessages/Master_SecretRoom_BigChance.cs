/*
 * Serializes a message of three fields (a uint key, a float percent and a ushort value) in a fixed
 * order. GetLength, Save and Load must agree: unless the sub-message flag is set, a four-byte
 * big-endian message ID comes before the fields, and Load throws if that ID doesn't match. When
 * the flag is set, all three skip the ID.
 */
using XDR;
using XDR.Translator;
using System.IO;
using System.Net;

public sealed class Master_SecretRoom_BigChance : XDR.IMessage
{
    public const int nMsgID = 180199946;
    /// <summary>
    /// Starts false, so Save writes the ID and Load expects it. Set it through SetSubMessageFlag
    /// before calling Save or Load.
    /// </summary>
    bool bSubMessageFlag;

    public uint key_tid;
    public float percent;
    public ushort expectedValue;

    public Master_SecretRoom_BigChance()
    {
        bSubMessageFlag = false;
    }

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()
    {
        return "Master_SecretRoom_BigChance";
    }

    public override int GetLength()
    {
        int Result = 0;

        if (!bSubMessageFlag)
            Result += Serializer.GetIntLength(nMsgID);

        Result += Serializer.GetUIntLength(key_tid);
        Result += Serializer.GetFloatLength(percent);
        Result += Serializer.GetUShortLength(expectedValue);

        return Result;
    }

    public override void Save(BinaryWriter stream)
    {
        // HostToNetworkOrder writes the ID big-endian, and Load undoes this with
        // NetworkToHostOrder.
        if (!bSubMessageFlag)
            stream.Write(IPAddress.HostToNetworkOrder(nMsgID));

        Serializer.SaveUInt(stream, key_tid);
        Serializer.SaveFloat(stream, percent);
        Serializer.SaveUShort(stream, expectedValue);
    }

    public override void Load(BinaryReader stream)
    {
        if (!bSubMessageFlag)
        {
            int nIdentifier = IPAddress.NetworkToHostOrder(stream.ReadInt32());

            if (nIdentifier != nMsgID)
                throw new XDR.XDRException("Master_SecretRoom_BigChance.Load() - Invalid message identifier");
        }

        // Reads the fields in the same order Save writes them. Changing one order without the
        // other would misread the stream.
        key_tid = Serializer.LoadUInt(stream);
        percent = Serializer.LoadFloat(stream);
        expectedValue = Serializer.LoadUShort(stream);
    }

    public override void SetSubMessageFlag(bool bSubMessageFlag)
    {
        this.bSubMessageFlag = bSubMessageFlag;
    }

    public override bool GetSubMessageFlag()
    {
        return bSubMessageFlag;
    }
}
