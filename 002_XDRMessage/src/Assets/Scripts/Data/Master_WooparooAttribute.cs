/// <summary>
/// A wooparooAttributes entry of MasterData, its name filled from MasterData.json.
/// </summary>
public class Master_WooparooAttribute
{
	public string name;
}
