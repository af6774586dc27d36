// Stand-in for UnityEngine.Texture, Texture2D and Sprite (Unity cannot be had here): sizes and pixels kept on the CPU (blank is white, coordinates wrap as with the default Repeat mode); nothing is drawn.
namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        [SerializeField] private int _width = 4;
        [SerializeField] private int _height = 4;
        [SerializeField] private Color[] _pixels = new Color[0];

        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public int width { get { return _width; } }
        public int height { get { return _height; } }

        public Color GetPixel(int x, int y)
        {
            if (_width <= 0 || _height <= 0 || _pixels == null || _pixels.Length != _width * _height) return new Color(1f, 1f, 1f, 1f);
            return _pixels[Index(x, y)];
        }

        int Index(int x, int y)
        {
            x %= _width;
            y %= _height;
            if (x < 0) x += _width;
            if (y < 0) y += _height;
            return y * _width + x;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
    }
}
