/// <summary>
/// Shared holder for a challenge and mission, created lazily on first access to SharedInstance and
/// reused afterwards.
/// </summary>
public class MapParameters
{
	private static MapParameters sharedInstance;
	public Challenge challenge;
	public MapNodeMission mission;

	public static MapParameters SharedInstance
	{
		get
		{
			if (MapParameters.sharedInstance == null) {
				MapParameters.sharedInstance = new MapParameters();
			}
			return MapParameters.sharedInstance;
		}
	}
}
