/*
 * Exposes the most recently awoken instance through a static property and finds its toolbar
 * buttons by _name, returning the first match or null.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 화면 아래 도구 막대의 버튼들
/// </summary>
public class ObjectMenu : MonoBehaviour
{
	public static ObjectMenu instance
	{
		get { return _instance; }
	}

	private void Awake()
	{
		_instance = this;
	}

	public ToolbarInfo GetButton(string name)
	{
		return _buttons.Find(delegate (ToolbarInfo info) { return info._name == name; });
	}

	public List<ToolbarInfo> _buttons = new List<ToolbarInfo>();

	private static ObjectMenu _instance;
}
