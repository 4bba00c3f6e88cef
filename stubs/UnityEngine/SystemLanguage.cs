// Stand-in for UnityEngine.SystemLanguage, with Unity's numbers for the languages the code names.
namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		Japanese = 22,
		Korean = 23,
		Thai = 36,
		ChineseSimplified = 40,
		Unknown = 42
	}
}
