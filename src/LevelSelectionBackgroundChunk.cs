/*
 * One background segment of the level map. It picks a decoration prefab for its level's biome,
 * spawns it from a shared pool, and mirrors it for left-facing chunks. Seeding the random
 * generator with the level number means a given level always gets the same decoration.
 */
using UnityEngine;
using _WildCity;
using _WildCity.Procedual;
using _WildCity.Procedual.GraphicsSections;
using THUtils;

[RequireComponent(typeof(RectTransform))]
public class LevelSelectionBackgroundChunk : MonoBehaviour
{
	/// <summary>
	/// The pooled decoration now shown; Clear returns it to the pool before a new one is spawned.
	/// </summary>
	private RectTransform decorationPiece;
	private _WildCity.Procedual.GraphicsSections.BiomeType biomeType;
	private LevelSelectionMenu.EnvironmentSettingParts environmentSettingParts;
	private PathologicalGames.SpawnPool _pool;

    public RectTransform RectTransform { get { return GetComponent<RectTransform>(); } }
    

    public int LevelNumber { get; set; }
	public LevelSelectionMenu.HorizontalOrientation HorizontalOrientation { get; set; }

	public void Clear()
	{
		if (decorationPiece != null)
			_pool.Despawn(decorationPiece);
	}

	public void UpdateDisplay()
	{
		Clear();

		// The global Random state is saved here and restored at the end, so the seeding does not
		// change random results elsewhere.
		var oldState = Random.state;

		Random.InitState(LevelNumber);
		biomeType = LevelSelectionMenu.GetBiomeType(LevelNumber);
		environmentSettingParts = THUtils.Singleton<LevelSelectionMenu>.Instance.settingPartsMap[biomeType];

		var transition = environmentSettingParts.GetBiomeTransition(LevelSelectionMenu.GetBiomeType(LevelNumber+1));

		// Left orientation gives -1 on X, which flips the decoration horizontally.
		var scaleX = HorizontalOrientation == LevelSelectionMenu.HorizontalOrientation.Right ? 1f : -1f;

		// The pool is looked up by name once and then cached.
		if (_pool == null)
			_pool = PathologicalGames.PoolManager.Pools["LevelSelectionBackgrounds"];

		var decorationPrefab = environmentSettingParts.decorationPrefabs[Random.Range(0, environmentSettingParts.decorationPrefabs.Length)]; 
		decorationPiece = _pool.Spawn(decorationPrefab) as RectTransform;

		decorationPiece.SetParent(RectTransform);
		decorationPiece.localPosition = Vector3.zero;
		decorationPiece.localScale = Vector3.one;
		
		decorationPiece.localScale = new Vector3(scaleX, 1, 1 );

		Random.state = oldState;
	}

}
