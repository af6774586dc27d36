/*
 * Keeps per-animal prefab references and UI art in a serialized dictionary keyed by AnimalType,
 * and serves them through lookup methods. The prefab object itself is not serialized. Before each
 * serialization its name is copied into PrefabName, and at runtime InstantiateAnimal loads the
 * prefab by that name from Resources.
 */
using System;
using AdvancedInspector;
using UnityEngine;
using _WildCity.Data;
using static _WildCity.PlayerFootsteps;

public class AnimalPrefabSettings : THUtils.ScriptableSingleton<AnimalPrefabSettings>, ISerializationCallbackReceiver {

    [Serializable]
    class AnimalObjectDictionary : UDictionary<AnimalType, AnimalPrefabHolder> { }

    [SerializeField]
    private AnimalObjectDictionary _animals = new AnimalObjectDictionary();

    [Inspect]
    private void OnEnable()
    {
    }

    public Transform InstantiateAnimal(AnimalType animal)
    {
        // The prefab must sit in a Resources folder under PlayerAnimals with the recorded name.
        // For a PrefabName of Tiger, this loads PlayerAnimals/Tiger.
        var prefab = Resources.Load<Transform>("PlayerAnimals/" + _animals[animal].PrefabName);
        var t = Instantiate(prefab);
        t.localScale = prefab.localScale;
        return t;
    }

    public Sprite GetRewardboxSprite(AnimalType animal)
    {
        return _animals[animal].RewardboxSprite;
    }

    public Sprite GetMenuSprite(AnimalType animal)
    {
        return _animals[animal].MenuSprite;
    }
    
    public Sprite GetMapIconSprite(AnimalType animal)
    {
        return _animals[animal].MapIcon;
    }

    public Sprite GetMenuSpriteSilhouette(AnimalType animal)
    {
        return _animals[animal].MenuSpriteSilhouette;
    }

    public MenuAdjustment GetMenuAdjustment(AnimalType animal)
    {
        return _animals[animal].MenuAdjustment;
    }

    public Vector3 GetPowerupModelOffset(AnimalType animal)
    {
        return _animals[animal].PowerupModelOffset;
    }

    public void OnBeforeSerialize()
    {
        foreach (var pair in _animals)
        {
            // Entries with no prefab assigned keep whatever PrefabName was stored before.
            if (pair.Value.Prefab != null)
            {
                pair.Value.PrefabName = pair.Value.Prefab.name;
            }
        }
    }

    /// <summary>
    /// Left empty: PrefabName is already restored by normal deserialization, and Prefab is never
    /// saved.
    /// </summary>
    public void OnAfterDeserialize()
    {
    }

    public FootstepType GetFootprintType(AnimalType selectedAnimalType)
    {
        return _animals[selectedAnimalType].FootstepType;
    }

    [Serializable]
    public class AnimalPrefabHolder
    {
        /// <summary>
        /// Editor-side reference only. NonSerialized keeps it out of saved data, so PrefabName is
        /// the persisted link to the asset.
        /// </summary>
        [AdvancedInspector.Inspect, NonSerialized]
        public Transform Prefab;
        [ReadOnly]
        public string PrefabName;
        public Sprite MenuSprite;
        public Sprite MenuSpriteSilhouette;
        public Sprite RewardboxSprite;
        public Sprite MapIcon;
        public Vector3 PowerupModelOffset;
        public FootstepType FootstepType;
        [DisplayAsParent]
        public MenuAdjustment MenuAdjustment;
    }

    [Serializable]
    public class MenuAdjustment
    {
        /// <summary>
        /// Zero offset and a scale factor of 1 are the neutral values for these adjustments.
        /// </summary>
        public Vector3 MenuOffset = Vector3.zero;
        public float MenuScaleFactor = 1f;
    }

}
