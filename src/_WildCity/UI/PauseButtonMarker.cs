/*
 * An empty singleton that adds nothing beyond its Singleton base.
 */
using THUtils;

namespace _WildCity.UI
{
    public class PauseButtonMarker : Singleton<PauseButtonMarker>
    {
    }
}
