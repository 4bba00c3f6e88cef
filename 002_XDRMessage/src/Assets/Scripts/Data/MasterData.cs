using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

/// <summary>
/// 기획 데이터 테이블. 프로그램과 함께 배포되는 MasterData.json 에서 한 번 읽는다.
/// </summary>
public class MasterData
{
	public static MasterData data
	{
		get
		{
			if (_data == null)
			{
				string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "MasterData.json"));
				_data = JsonSerializer.Deserialize<MasterData>(json, new JsonSerializerOptions { IncludeFields = true });
			}
			return _data;
		}
	}

	public Dictionary<ushort, Master_Wooparoo> wooparoos;					// 우파루 번호 -> 우파루
	public Dictionary<uint, Master_WooparooAttribute> wooparooAttributes;	// 속성 번호 -> 속성
	public Dictionary<ushort, Master_StarEvolveQuiz> starEvolveQuiz;		// 우파루 번호 -> 성좌 진화 문제
	public Dictionary<uint, ushort> typenoList;								// 타입 ID -> 건물 타입 번호

	private static MasterData _data;
}

public class Master_StarEvolveQuiz
{
	public List<uint> attributes;	// 문제의 속성석들 (9 또는 16개)
}
