/*
 * Tracks shown popups in a static list, newest last. Show moves a popup to the end and Hide drops
 * it, so only the last one reacts to Escape.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 팝업의 기본: 보이기, 숨기기, 뒤로 키 (맨 위에 보이는 팝업이 받는다)
/// </summary>
public class UIBasePopup : MonoBehaviour
{
	public enum STATE
	{
		SHOW,
		HIDE,
	}

	protected STATE _state = STATE.HIDE;

	protected static T Create<T>(string prefabPath) where T : Component
	{
		GameObject obj = Instantiate(Resources.Load(prefabPath)) as GameObject;
		return obj.GetComponent<T>();
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
		_shown.Remove(this);
	}

	protected virtual void OnBackKey()
	{
		Hide();
	}

	private void Update()
	{
		// _backKeyFrame lets only one popup act per frame: once the top one hides, the next one
		// would otherwise see itself on top in the same frame.
		if (Input.GetKeyDown(KeyCode.Escape) && _shown.Count > 0 && _shown[_shown.Count - 1] == this && _backKeyFrame != Time.frameCount)
		{
			_backKeyFrame = Time.frameCount;
			OnBackKey();
		}
	}

	public void Show()
	{
		_state = STATE.SHOW;
		_shown.Remove(this);
		_shown.Add(this);
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		_state = STATE.HIDE;
		_shown.Remove(this);
		gameObject.SetActive(false);
	}

	// 보이는 팝업들, 나중에 보인 것이 뒤에
	private static List<UIBasePopup> _shown = new List<UIBasePopup>();
	private static int _backKeyFrame = -1;
}
