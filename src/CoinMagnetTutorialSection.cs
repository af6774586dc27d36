/*
 * Five-row section that, after the base fill, spreads coins from the CoinSpawner singleton on a
 * random pick of up to _amount of its street tiles. Each coin is added straight to the map manager
 * and then run through its manual collision entry at the same world point.
 */
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using THUtils;
using _WildCity;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.GameplayModules;
using _WildCity.Procedual.GraphicsSections;

public class CoinMagnetTutorialSection : Section
{
	[SerializeField]
	private int _amount = 12;

	public override int Length
	{
		get { return 5; }
	}

	protected internal override void OnCreateSection()
	{
		
    }

	public override void Fill(GameplayLayout gameplayLayout, GenericGraphicsLayout genericGraphicsLayout)
	{
		base.Fill(gameplayLayout, genericGraphicsLayout);

		var coinController = Singleton<CoinSpawner>.Instance;
		var randoCoins = GetStreetTiles().GetRandomAmount(_amount);
		// Moves each coin two rows back in section-local coordinates before conversion, so e.g.
		// tile (1, 0) yields a coin at local (1, -2).
		var coinOffset = new Point(0, -2);
		for (int i = 0; i < randoCoins.Count; i++)
		{
			var point = GetWorldPosition(randoCoins[i].Position + coinOffset);
			// Read again for each coin; a coin whose world point equals the player's map point is
			// skipped, so none spawns under the player.
			var mainPlayerPoint = MapManager.GetMapPos(Singleton<Player>.Instance.transform);

			if (point == mainPlayerPoint)
			{
				continue;
			}

			var coinElement = new MapElementCoin();
			coinElement.SetPrefab(coinController.CoinPrefab, coinController.CoinCollectSound, CurrentCurve.Direction);
			Singleton<MapManager>.Instance.AddElement(coinElement, point, CurveMap.Instance.GetLogicalPositionForStreetWorlPos(point));
			Singleton<MapManager>.Instance.CollisionManualEnter(coinElement, point);
		}
	}
}
