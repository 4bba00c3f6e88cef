/*
 * Checks every game message found by reflection round-trips through Save and Load. Fill builds a
 * populated instance, Save writes it, a fresh instance loads the bytes, and Dump's field-by-field
 * text and a second Save must both match the first.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class XdrMessageTests
{
	/// <summary>
	/// Only concrete XDR.IMessage types in the global namespace with a public nMsgID field count,
	/// leaving out StrList and CDS_ types.
	/// </summary>
	static readonly Type[] Messages = typeof(Gacha).Assembly.GetTypes()
		.Where(t => t.Namespace == null && t.Name != "StrList" && !t.Name.StartsWith("CDS_") && typeof(XDR.IMessage).IsAssignableFrom(t) && !t.IsAbstract && t.GetField("nMsgID") != null)
		.ToArray();

	// Gives every public field a value that differs from its default, nested messages and lists included.
	static object Fill(Type type, int seed)
	{
		if(type == typeof(string)) return "s" + seed;
		if(type == typeof(bool)) return true;
		if(type.IsPrimitive) return Convert.ChangeType(seed % 100 + 1, type);
		if(type.IsEnum) return Enum.GetValues(type).GetValue(0);
		if(typeof(IList).IsAssignableFrom(type)) {
			var list = (IList)Activator.CreateInstance(type);
			list.Add(Fill(type.GetGenericArguments()[0], seed + 1));
			return list;
		}
		var message = Activator.CreateInstance(type);
		foreach(var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			field.SetValue(message, Fill(field.FieldType, seed++));
		}
		if(message is XDR.IMessage) ((XDR.IMessage)message).SetSubMessageFlag(true);
		return message;
	}

	static string Dump(object value)
	{
		// Invariant culture keeps number text the same on every machine.
		if(value is IList) return "[" + string.Join(",", ((IList)value).Cast<object>().Select(Dump)) + "]";
		if(value is XDR.IMessage) return "{" + string.Join(",", value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Dump(f.GetValue(value)))) + "}";
		return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
	}

	static byte[] Save(XDR.IMessage message)
	{
		var stream = new MemoryStream();
		message.Save(new BinaryWriter(stream));
		return stream.ToArray();
	}

	[Fact]
	public void EveryGameMessageRoundTripsThroughSaveAndLoad()
	{
		// Pins the count, so adding or losing a message type fails here.
		Assert.Equal(16, Messages.Length);
		foreach(var type in Messages) {
			var original = (XDR.IMessage)Fill(type, 1);
			original.SetSubMessageFlag(false);
			var bytes = Save(original);
			// GetLength must match the bytes actually written.
			Assert.Equal(original.GetLength(), bytes.Length);
			var loaded = (XDR.IMessage)Activator.CreateInstance(type);
			loaded.Load(new BinaryReader(new MemoryStream(bytes)));
			Assert.Equal(Dump(original), Dump(loaded));
			Assert.Equal(bytes, Save(loaded));
		}
	}

	[Fact]
	public void LoadingAnotherMessagesBytesRaisesXdrException()
	{
		// A default request's bytes loaded as the response type must throw XDRException.
		var bytes = Save(new WOOPAROOMT_REQ_MOVE_TO_CAVE());
		var reader = new BinaryReader(new MemoryStream(bytes));
		Assert.Throws<XDR.XDRException>(() => new WOOPAROOMT_RES_MOVE_TO_CAVE().Load(reader));
	}
}
