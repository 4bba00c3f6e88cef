using UnityEngine;
using System;

/// <summary>
/// 현재 시각을 주고, 프레임마다 onUpdate 를 부른다.
/// </summary>
public class Timer : MonoBehaviour
{
	public static Timer instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("Timer").AddComponent<Timer>();
			}
			return _instance;
		}
	}

	public Action onUpdate;

	/// <summary>
	/// 현재 시각 (UTC, 1970년부터의 밀리초)
	/// </summary>
	public static ulong GetCurTime()
	{
		return (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	private void Update()
	{
		if (onUpdate != null)
		{
			onUpdate();
		}
	}

	private static Timer _instance;
}
