/*
 * Keeps the menu's 3D animal model matching PlayerInventory's selected animal: it loads once the
 * inventory has loaded and again whenever the selection changes, replacing the previous model.
 */
using _WildCity.Data;
using THUtils;
using UnityEngine;

public class PlayerAnimalMenuModelLoader : Singleton<PlayerAnimalMenuModelLoader>
{
	[SerializeField]
	private Transform _modelParent;

	private Transform _model;
	private Animator _animator;
	private AnimalType _loadedType;

	protected override void Awake()
	{
		base.Awake();

		PlayerInventory.SelectedanimalChanged += LoadModel;
		if (PlayerInventory.HasLoaded)
		{
			LoadModel();
		}
		else
		{
			PlayerInventory.Loaded += LoadModel;
		}
	}

	protected override void OnDestroy()
	{
		PlayerInventory.SelectedanimalChanged -= LoadModel;
		PlayerInventory.Loaded -= LoadModel;
		base.OnDestroy();
	}

	public void DoJump()
	{
		if (_animator != null)
		{
			_animator.SetTrigger("Jump");
		}
	}

	private void LoadModel()
	{
		AnimalType type = PlayerInventory.SelectedAnimalType;
		// A reload of the same type is skipped, so repeated Loaded or change events don't recreate
		// the model.
		if (_model != null && _loadedType == type)
		{
			return;
		}

		if (_model != null)
		{
			Destroy(_model.gameObject);
		}

		var adjustment = AnimalPrefabSettings.Instance.GetMenuAdjustment(type);
		_model = AnimalPrefabSettings.Instance.InstantiateAnimal(type);
		Vector3 scale = _model.localScale;
		_model.SetParent(_modelParent, false);
		_model.localPosition = adjustment.MenuOffset;
		_model.localRotation = Quaternion.identity;
		// The prefab's own local scale is multiplied by the menu factor, e.g. 2 × 0.5 gives 1.
		_model.localScale = scale * adjustment.MenuScaleFactor;
		_animator = _model.GetComponent<Animator>();
		_loadedType = type;
	}
}
