using System;
using UnityEngine;

public class DeviceChange : MonoBehaviour
{
	public static event Action<Vector2> OnResolutionChange;
	public static event Action<DeviceOrientation> OnOrientationChange;

	[SerializeField]
	private float _checkInterval = 0.5f;

	private Vector2 _resolution;
	private DeviceOrientation _orientation;
	private float _nextCheckTime;

	private void Awake()
	{
		// Start values are taken here so the first check fires only on a real change.
		_resolution = new Vector2(Screen.width, Screen.height);
		_orientation = Input.deviceOrientation;
	}

	private void Update()
	{
		// Checks at most every _checkInterval seconds of unscaled time, so polling continues with
		// timeScale at 0.
		if (Time.unscaledTime < _nextCheckTime)
		{
			return;
		}
		_nextCheckTime = Time.unscaledTime + _checkInterval;

		var resolution = new Vector2(Screen.width, Screen.height);
		if (resolution != _resolution)
		{
			_resolution = resolution;
			Action<Vector2> handler = OnResolutionChange;
			if (handler != null)
			{
				handler(resolution);
			}
		}

		DeviceOrientation orientation = Input.deviceOrientation;
		if (orientation != _orientation)
		{
			_orientation = orientation;
			Action<DeviceOrientation> handler = OnOrientationChange;
			if (handler != null)
			{
				handler(orientation);
			}
		}
	}
}
