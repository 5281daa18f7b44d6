/// <summary>
/// Each frame, shows its marker exactly when GameManager reports that it is time for the next city
/// coins spawn.
/// </summary>
public class CityButton : MarkableWidget
{
	void Update()
	{
		SetMarkerActive(Singleton<GameManager>.self.IsNextCityCoinsSpawnTime());
	}
}
