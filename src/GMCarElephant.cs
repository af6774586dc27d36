/*
 * Adds elephant cars to lanes that GMCarsHorizontal already filled, placing each one on the
 * opposite side of the street from the regular car spawner. It finds the first GMCarsHorizontal
 * among the section's used modules and rolls once for each of its recorded SpawnPoints against a
 * percentage taken from the easy and hard settings. On a hit it hands an EnemySpawnerSingle to the
 * section at the mirrored point. Nothing is placed if no cars module was used or its SpawnPoints
 * list is empty.
 */
using _WildCity.Enemies.Spawn;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.Sections.Gameplay;
using AdvancedInspector;
using THUtils;
using UnityEngine;

[System.Serializable]
public class GMCarElephant : GameplayModule<GMHorizontalEnemies.ParametersHorizontalEnemies>
{

	[SerializeField]
	protected MovingSpawnGroup _spawnGroup;	
	
	[SerializeField,RangeValue(0,100)]
	private float _appearPercentageEasy = 0;		
	
	[SerializeField,RangeValue(0,100)]
	private float _appearPercentageHard = 0;
	

	[SerializeField,RangeValue(-100, 100)]
	protected RangeInt _spawnDistance = new RangeInt(-10, 1);
	protected int _spawnDistanceFromStreet = 10;

	public override int Priority
	{
		get
		{
			return 10;
		}
	}

	public override void Generate(ISectionPlacement sectionPlacement)
	{

		//make sure cars are generated
		var usedModules = sectionPlacement.GetUsedModules();
		GMCarsHorizontal carsModule = null;
		for (int i = 0; i < usedModules.Count; i++)
		{
			carsModule = usedModules[i] as GMCarsHorizontal;
			if (carsModule != null)
			{
				break;
			}
		}

		// Without a cars module there are no lanes to mirror, so the section gets no elephants.
		if (carsModule == null)
		{
			return;
		}

		float appearPercentage = DGetValue(_appearPercentageEasy, _appearPercentageHard);
		
		for (int i = 0; i < carsModule.SpawnPoints.Count; i++)
		{
			Point point = carsModule.SpawnPoints[i];

			// Random.Range with ints returns 0 to 99, so a percentage of 30 lets the values 0 to
			// 29 through, a 30 in 100 chance; 0 never passes and 100 always does.
			if (Random.Range(0, 100) < appearPercentage)
			{
				// Mirroring X moves the spawn to the other side: a car lane spawning at X 10 gets
				// an elephant at X -10, which then faces 180.
				point.X *= -1;

				float dir = 0;
				
				if (point.X < 0)
				{
					dir = 180;
				}
				
				dir = sectionPlacement.ConvertRelativeToAbsoluteDirection(dir);
				
				float speedMultiplier = DGetRandom(_easy.SpeedMultiplier, _hard.SpeedMultiplier);
				RangeFloat spawnTime = DGetRange(_easy.SpawnTime, _hard.SpawnTime);
	
				//spawn elephant car
				EnemySpawnerSingle spawner = new EnemySpawnerSingle();
				spawner.Group = _spawnGroup ;
				spawner.Init(
					dir, 
					sectionPlacement.SectionDirection,
					spawnTime,
					_streetLayout.StreetWidth + _spawnDistanceFromStreet * 2,
					DGetRandom(_easy.InitialSpawnDelay, _hard.InitialSpawnDelay),
					false,
					speedMultiplier,
					_spawnDistance,
					false,
					DGetValue(_easy.PreSpawnTriggerTime, _hard.PreSpawnTriggerTime)
				);
				sectionPlacement.AddGameplayElement(point, spawner);
				

			}
			
		}
	}
	
}
