/*
 * Update packs every queued message's Save output, end to end, into one byte array and starts a
 * coroutine to post it. Because each frame that has queued messages starts its own coroutine,
 * several posts can be in flight at once, and their replies are dispatched in the order they
 * complete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 쌓인 요청들을 프레임마다 한 번에 게임 서버로 보내고, 응답을 NetworkDispatcher 에 넘긴다.
/// </summary>
public class ActionManager : MonoBehaviour
{
	public static ActionManager instance
	{
		get { return _instance; }
	}

	// 게임 서버 주소 (설정)
	public string _serverUrl;

	private void Awake()
	{
		_instance = this;
	}

	private void OnDestroy()
	{
		// Clearing the instance lets callers see null once this component is gone.
		_instance = null;
	}

	public void SendAccumulatedAction(XDR.IMessage action)
	{
		_actions.Add(action);
	}

	private void Update()
	{
		if (_actions.Count == 0)
		{
			return;
		}

		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		foreach (XDR.IMessage action in _actions)
		{
			action.Save(writer);
		}
		// Cleared before the post starts, so messages queued while it runs go into the next
		// frame's batch.
		_actions.Clear();
		StartCoroutine(Send(stream.ToArray()));
	}

	private IEnumerator Send(byte[] data)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/octet-stream";
		WWW www = new WWW(_serverUrl, data, headers);
		yield return www;

		// On an error the batch is only logged; its messages are not queued again.
		if (www.error != null)
		{
			Debug.LogError("ActionManager: " + www.error);
			yield break;
		}
		NetworkDispatcher.Dispatch(www.bytes);
	}

	private List<XDR.IMessage> _actions = new List<XDR.IMessage>();

	private static ActionManager _instance;
}
