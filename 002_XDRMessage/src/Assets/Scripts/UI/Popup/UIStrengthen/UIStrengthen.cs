using UnityEngine;

/// <summary>
/// 강화창. 여기서는 다른 창도 쓰는 3D 우파루 만들기만.
/// </summary>
public class UIStrengthen : UIBasePopup
{
	/// <summary>
	/// 우파루 모델(Resources "Wooparoo/번호")을 블럭 아래 offset 위치에 만들고 shader 로 그린다.
	/// </summary>
	public static GameObject Create3DWooparoo(PatchBlock block, GameData.Wooparoo wooparoo, Shader shader, Vector3 offset)
	{
		GameObject model = Instantiate(Resources.Load("Wooparoo/" + wooparoo._serialNo)) as GameObject;
		model.transform.SetParent(block.transform);
		model.transform.localPosition = offset;
		Renderer renderer = model.GetComponentInChildren<Renderer>();
		if (renderer != null)
		{
			renderer.material = new Material(shader);
		}
		return model;
	}
}
