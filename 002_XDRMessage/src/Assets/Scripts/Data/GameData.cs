using System.Collections.Generic;

/// <summary>
/// 플레이어의 게임 데이터: 보유 우파루, 동굴, 서식지
/// </summary>
public class GameData
{
	public static GameData data = new GameData();

	public Dictionary<ushort, Wooparoo> _ownedWooparoos = new Dictionary<ushort, Wooparoo>();	// 인스턴스 번호 -> 우파루
	public MapInfo _mapInfo = new MapInfo();

	public class MapInfo
	{
		public WooparooCave _wooparooCave;
		public Dictionary<ushort, Habitat> _habitats = new Dictionary<ushort, Habitat>();		// 건물 인스턴스 번호 -> 서식지
	}

	public class WooparooCave
	{
		public Dictionary<ushort, Wooparoo> _wooparoos = new Dictionary<ushort, Wooparoo>();
	}

	public class Habitat
	{
		public double dProductionAmount;	// 모인 마나
		public ProductionStatus _productionStatus = new ProductionStatus();

		public class ProductionStatus
		{
			public enum Status
			{
				None,
				Producing,
			}

			public Status _status;
		}
	}

	public class Wooparoo
	{
		public ushort _instanceId;
		public ushort _serialNo;		// 우파루 번호 (MasterData.wooparoos)
		public string _name;
		public ushort _level;
		public bool _youth;
		public ushort _buildingTypeNo;	// 있는 곳: 서식지 또는 동굴
		public ushort _buildingId;

		/// <summary>
		/// 보유 우파루와 동굴에서 뺀다.
		/// </summary>
		public void OnRemove()
		{
			data._ownedWooparoos.Remove(_instanceId);
			if (data._mapInfo._wooparooCave != null)
			{
				data._mapInfo._wooparooCave._wooparoos.Remove(_instanceId);
			}
		}
	}
}
