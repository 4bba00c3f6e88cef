using UnityEngine;

/// <summary>
/// 맵의 기본: 맵을 비추는 카메라
/// </summary>
public class MapBase : MonoBehaviour
{
	public Camera _mapCamera;
}
