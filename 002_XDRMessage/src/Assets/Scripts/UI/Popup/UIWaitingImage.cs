using UnityEngine;

/// <summary>
/// 서버 응답을 기다리는 동안 보이는 그림
/// </summary>
public class UIWaitingImage : MonoBehaviour
{
	public void ShowWaitingImage()
	{
		_block.gameObject.SetActive(true);
	}

	public void HideWaitingImage()
	{
		_block.gameObject.SetActive(false);
	}

	public PatchBlock _block;
}
