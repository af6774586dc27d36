/*
 * Holds this object at one of two fixed orientations picked by the camera's current curve
 * direction. Right-hand curves use the rotation it started with. Left-hand curves use that
 * rotation turned 90 degrees less around Y.
 */
using UnityEngine;
using THUtils;

public class FixedRotation : MonoBehaviour
{
	private Quaternion _startRotationRight;
	private Quaternion _startRotationLeft;

    private void Start()
    {
        _startRotationRight = transform.rotation;
        _startRotationLeft = Quaternion.Euler(_startRotationRight.eulerAngles.x, _startRotationRight.eulerAngles.y - 90, _startRotationRight.eulerAngles.z);
    }

    private void Update()
    {
	    // Until level generation is done, the rotation is left as it is.
	    if (!Singleton<_WildCity.Map.MapManager>.Instance.LevelGenerationDone)
	    {
		    return;
	    }

        transform.rotation = Singleton<_WildCity.CameraController>.Instance.CurrentCurve.IsRightDirection
            ? _startRotationRight
            : _startRotationLeft;
    }

}
