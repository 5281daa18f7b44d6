/*
 * Places two copies of a city at the two cityLocations under this object. Init destroys any cities
 * from an earlier call, reparents the given city into slot 0 and clones it into slot 1. Only the
 * clone is initialized with the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartScene : MonoBehaviour
{
    public Transform[] cityLocations;

	protected City[] cities = new City[2];

	void DestroyCities()
	{
		foreach (var city in cities) {
			if (city != null) {
				Destroy (city.gameObject);
			}
		}
	}

	public void Init(City currentCity, int level)
	{
		DestroyCities ();

		if (currentCity != null) {
			cities [0] = currentCity;
			cities [0].transform.parent = transform;
			cities [0].transform.position = cityLocations [0].position;
			cities [0].transform.rotation = cityLocations [0].rotation;

			cities[1] = Object.Instantiate<City>(currentCity);
			cities[1].transform.parent = transform;
			cities[1].transform.position = cityLocations[1].position;
			cities[1].transform.rotation = cityLocations[1].rotation;
			cities[1].Init(level, false);
		}
	}
}
