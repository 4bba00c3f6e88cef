using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

/// <summary>
/// 서버 응답 메시지를 종류(ID)별로 등록된 처리기에 전달한다.
/// </summary>
public static class NetworkDispatcher
{
	/// <param name="bUnique">true 면 이미 등록된 처리기는 다시 등록하지 않는다.</param>
	public static void AddMessageHandler(Type messageType, Action<XDR.IMessage> handler, bool bUnique)
	{
		int id = ((XDR.IMessage)Activator.CreateInstance(messageType)).GetID();
		_messageTypes[id] = messageType;

		if (_handlers.ContainsKey(id) == false)
		{
			_handlers[id] = new List<Action<XDR.IMessage>>();
		}
		if (bUnique && _handlers[id].Contains(handler))
		{
			return;
		}
		_handlers[id].Add(handler);
	}

	public static void RemoveMessageHandler(int id, Action<XDR.IMessage> handler)
	{
		if (_handlers.ContainsKey(id))
		{
			_handlers[id].Remove(handler);
		}
	}

	/// <summary>
	/// 이어 붙은 XDR 응답 메시지들을 읽어 처리기를 부른다.
	/// </summary>
	public static void Dispatch(byte[] data)
	{
		BinaryReader reader = new BinaryReader(new MemoryStream(data));
		while (reader.BaseStream.Position < reader.BaseStream.Length)
		{
			long start = reader.BaseStream.Position;
			int id = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			reader.BaseStream.Position = start;

			if (_messageTypes.ContainsKey(id) == false)
			{
				// 길이를 모르는 메시지 뒤는 읽을 수 없다
				Debug.LogWarning("NetworkDispatcher: no handler for message " + id);
				return;
			}
			XDR.IMessage msg = (XDR.IMessage)Activator.CreateInstance(_messageTypes[id]);
			msg.Load(reader);

			foreach (Action<XDR.IMessage> handler in _handlers[id].ToArray())
			{
				handler(msg);
			}
		}
	}

	static Dictionary<int, Type> _messageTypes = new Dictionary<int, Type>();
	static Dictionary<int, List<Action<XDR.IMessage>>> _handlers = new Dictionary<int, List<Action<XDR.IMessage>>>();
}
