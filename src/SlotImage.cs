/*
 * Drives one tile on a slot reel. Init places the tile (or places it again) at a slot position
 * with a sprite. Move slides it down at its speed each frame and reports how far it went past the
 * bottom limit. MoveBack shifts it up by a given amount so the reel can settle on whole tile
 * positions.
 */
using Google2u;
using SmartLocalization;
using THUtils;
using UnityEngine;
using UnityEngine.UI;
using _WildCity.Rewards;

public class SlotImage : MonoBehaviour
{
    private RectTransform _transform;
    private Image _image;
    private bool _init;
    private float _speed;
    private Vector2 _endPosition;

    public Image Image
    {
        get
        {
            return _image;
        }
    }

    public void Init(float speed, Transform parent, Sprite sprite, int position = 0, float offset = 0)
    {
        // The components and the bottom limit are captured only on the first call, and later calls
        // reuse them.
        if(!_init)
        {
            _transform = GetComponent<RectTransform>();
            _endPosition = _transform.sizeDelta;
            _endPosition.x = 0;
            // The bottom limit is two tile heights below zero; for a tile 100 high, the end y is
            // -200.
            _endPosition.y *= -2;
            _image = GetComponentInChildren<Image>();
        }
        _image.sprite = sprite;
        _transform.SetParent(parent);
        _transform.localScale = Vector3.one;
        // Placement starts two tile heights above zero, steps down one height per position and
        // subtracts offset. With height 100, position 0 gives 200 and position 3 gives -100, while
        // an offset of 30 on position 0 gives 170.
        _transform.anchoredPosition = new Vector2(0, (_transform.sizeDelta.y * 2) - (_transform.sizeDelta.y * position) - (offset));
        _speed = speed;
        _init = true;
    }

    public float Move()
    {
        _transform.anchoredPosition = new Vector2(0, _transform.anchoredPosition.y - (_speed * Time.deltaTime));
        if(_transform.anchoredPosition.y < _endPosition.y)
        {
            // Returns the positive distance past the limit: y -230 against a limit of -200 returns
            // 30. A return of 0 means the tile is still above the limit.
            return -_transform.anchoredPosition.y + _endPosition.y;
        }
        return 0;
    }

    public void MoveBack(float overShoot)
    {
        _transform.anchoredPosition = new Vector2(0, _transform.anchoredPosition.y + overShoot);
    }
}
