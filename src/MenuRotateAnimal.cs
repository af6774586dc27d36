/*
 * Lets a drag spin the menu animal about its vertical axis, then eases it back to the rotation
 * captured at Awake once the drag ends.
 */
using THUtils;
using UnityEngine;

public class MenuRotateAnimal : Singleton<MenuRotateAnimal>
{
	[SerializeField]
	private Transform _target;
	[SerializeField]
	private float _degreesPerPixel = 0.5f;
	[SerializeField]
	private float _returnSpeed = 4f;

	private Quaternion _restRotation;
	private bool _rotating;

	protected override void Awake()
	{
		base.Awake();
		_restRotation = _target.localRotation;
	}

	public void CustomRotate(float deltaX)
	{
		_rotating = true;
		// Each pixel of horizontal drag turns the model by _degreesPerPixel, so 40 pixels at 0.5
		// give 20 degrees.
		_target.Rotate(0f, deltaX * _degreesPerPixel, 0f);
	}

	public void CustomRotateEnd(float deltaX)
	{
		_target.Rotate(0f, deltaX * _degreesPerPixel, 0f);
		_rotating = false;
	}

	private void Update()
	{
		if (_rotating)
		{
			return;
		}

		// Unscaled time keeps this easing running even when the time scale is 0.
		_target.localRotation = Quaternion.Slerp(_target.localRotation, _restRotation, _returnSpeed * Time.unscaledDeltaTime);
	}
}
