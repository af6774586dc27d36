/*
 * Cycles an Image through its sprites on unscaled time, so it keeps animating while the game is
 * paused; with _speed 2 the sprite changes every half second.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _WildCity.UI {
    public class AlternateImage : MonoBehaviour {
        private Image _image;
        [SerializeField] private Sprite[] _sprites;
        [SerializeField] private float _speed = 1f;

        void Start() {
            _image = GetComponent<Image>();
        }

        void Update() {
            _image.sprite = _sprites[Mathf.RoundToInt(Time.unscaledTime * _speed) % _sprites.Length];
        }
    }
}
