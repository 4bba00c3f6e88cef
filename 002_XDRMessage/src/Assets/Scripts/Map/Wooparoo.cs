/*
 * Keeps a static list of models, each added in Awake and removed in OnDestroy, so
 * RemoveMapWooparooModel can destroy every listed model whose _instanceId matches.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 맵과 동굴에 놓인 우파루 모델
/// </summary>
public class Wooparoo : MonoBehaviour
{
	public ushort _instanceId;

	private void Awake()
	{
		_models.Add(this);
	}

	private void OnDestroy()
	{
		_models.Remove(this);
	}

	public static void RemoveMapWooparooModel(ushort instanceId)
	{
		foreach (Wooparoo model in _models.ToArray())
		{
			if (model._instanceId == instanceId)
			{
				Destroy(model.gameObject);
			}
		}
	}

	private static List<Wooparoo> _models = new List<Wooparoo>();
}
