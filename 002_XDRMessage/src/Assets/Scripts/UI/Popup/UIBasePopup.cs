using UnityEngine;

/// <summary>
/// 팝업의 기본: 보이기, 숨기기, 뒤로 키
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
	}

	protected virtual void OnBackKey()
	{
		Hide();
	}

	public void Show()
	{
		_state = STATE.SHOW;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		_state = STATE.HIDE;
		gameObject.SetActive(false);
	}
}
