/*
 * Asset-backed singleton that maps each box type row id to a model prefab. InstantiateModel
 * creates a new copy of that type's prefab on every call.
 */
using System;
using AdvancedInspector;
using Google2u;
using THUtils;
using UnityEngine;

public class BoxModelSettings : ScriptableSingleton<BoxModelSettings>
{
    [SerializeField]
    private BoxModelDictionary _settings = new BoxModelDictionary();

    public Transform InstantiateModel(GSBoxConfig.rowIds boxType)
    {
        return Instantiate(_settings[boxType].ModelPrefab);
    }
}

[Serializable]
public class BoxModelDictionary : UDictionary<GSBoxConfig.rowIds, BoxModelSettingHolder>
{
    
}

[Serializable]
public class BoxModelSettingHolder
{
    public Transform ModelPrefab;
}
