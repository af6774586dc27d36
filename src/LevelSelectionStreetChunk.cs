/*
 * Builds the street graphic for one level-selection slot. UpdateDisplay clears the previous piece,
 * picks a transition prefab from the biome of LevelNumber and the biome of the next level,
 * instantiates it under this RectTransform and mirrors it horizontally unless the orientation is
 * Right. Set LevelNumber and HorizontalOrientation before calling UpdateDisplay.
 */
using UnityEngine;
using _WildCity.Procedual.GraphicsSections;
using PathologicalGames;

[RequireComponent(typeof(RectTransform))]
public class LevelSelectionStreetChunk : MonoBehaviour
{
	private RectTransform streetPiece;
	private BiomeType biomeType;
	private LevelSelectionMenu.EnvironmentSettingParts environmentSettingParts;
	private SpawnPool _pool;
		
	public RectTransform RectTransform
	{
		get { return GetComponent<RectTransform>(); }
	}

	public int LevelNumber { get; set; }
	public LevelSelectionMenu.HorizontalOrientation HorizontalOrientation { get; set; }

	public void Clear()
	{
		if (streetPiece != null)
		{
			Destroy(streetPiece.gameObject);
		}
	}

	public void UpdateDisplay()
	{
		Clear();

		// Seeding with LevelNumber makes Random calls during this method give the same values for
		// the same level; the saved state is restored at the end.
		var state = UnityEngine.Random.state;
		UnityEngine.Random.InitState(LevelNumber);

		biomeType = LevelSelectionMenu.GetBiomeType(LevelNumber);
		environmentSettingParts = LevelSelectionMenu.Instance.settingPartsMap[biomeType];
		LevelSelectionMenu.EnvironmentSettingParts.BiomeTransition biomeTransitionParts = environmentSettingParts.GetBiomeTransition(LevelSelectionMenu.GetBiomeType(LevelNumber + 1));

		streetPiece = Instantiate(biomeTransitionParts.streetPiecePrefab);
		streetPiece.SetParent(RectTransform);
		streetPiece.localPosition = Vector3.zero;

		float xScale = HorizontalOrientation == LevelSelectionMenu.HorizontalOrientation.Right ? 1.0f : -1.0f;
		streetPiece.localScale = new Vector3(xScale, 1.0f,1.0f);

		if (_pool == null)
		{
			_pool = PoolManager.Pools["LevelSelectionStreets"];
		}

		UnityEngine.Random.state = state;
	}
}
