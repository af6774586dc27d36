/*
 * ScriptableSingleton asset that holds the master texture and a list of environment materials. It
 * writes float shader properties on those materials: a light intensity for the menu and a
 * saturation value. Both public setters go through SetFloat, which writes the value to every
 * non-null material in the list.
 */
using System.Collections.Generic;
using THUtils;
using UnityEngine;

namespace _WildCity
{
	public class MaterialSettings : ScriptableSingleton<MaterialSettings>
	{
		[SerializeField]
		private Texture2D _masterTexture;

		[SerializeField]
		private List<Material> _environmentMaterials = new List<Material>();

		[SerializeField]
		private string _saturationProperty = "_Saturation";

		[SerializeField]
		private string _lightIntensityProperty = "_LightIntensity";

		[SerializeField]
		private float _menuLightIntensity = 1f;

		public Texture2D MasterTexture
		{
			get { return _masterTexture; }
		}

		public void SetupMenuLighting()
		{
			SetFloat(_lightIntensityProperty, _menuLightIntensity);
			// Menu lighting also sets saturation to 1, overriding any earlier SetSlowmotionEffect
			// value.
			SetSlowmotionEffect(1f);
		}

		public void SetSlowmotionEffect(float saturation)
		{
			SetFloat(_saturationProperty, saturation);
		}

		private void SetFloat(string property, float value)
		{
			for (int i = 0; i < _environmentMaterials.Count; i++)
			{
				if (_environmentMaterials[i] != null)
				{
					_environmentMaterials[i].SetFloat(property, value);
				}
			}
		}
	}
}
