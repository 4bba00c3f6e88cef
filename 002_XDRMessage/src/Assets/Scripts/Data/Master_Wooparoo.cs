using System.Collections.Generic;

public class Master_Wooparoo
{
	public string name;
	public List<uint> attributes;	// 속성 번호들, 첫 번째가 대표 속성
	public uint nextEvolve;			// 진화하면 될 우파루 번호, 0 이면 진화 없음
}
