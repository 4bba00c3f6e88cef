/// <summary>
/// 우파루 사진: 사진마다 아틀라스 하나 ("Photo_번호", 어린 우파루는 "Photo_번호_Youth")
/// </summary>
public class PhotoManager
{
	public static PhotoManager instance
	{
		get
		{
			// Created on first access and kept for the rest of the run.
			if (_instance == null)
			{
				_instance = new PhotoManager();
			}
			return _instance;
		}
	}

	public void SetWooparooPhoto(PatchBlock.Sprite sprite, ushort serialNo, ushort level, bool youth)
	{
		// For example, serialNo 12 with youth true looks for the atlas named "Photo_12_Youth".
		string name = "Photo_" + serialNo + (youth ? "_Youth" : "");
		int atlas = PatchBehaviour._worker._atlases.FindIndex(delegate (PatchWorker.Atlas a) { return a._name == name; });
		// When no atlas has that name, the sprite is left as it was.
		if (atlas >= 0)
		{
			PatchBehaviour._worker.LoadAtlas(atlas);
			sprite._atlas = atlas;
			sprite._map = 0;
		}
	}

	private static PhotoManager _instance;
}
