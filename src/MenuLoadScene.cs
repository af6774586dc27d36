/*
 * Ignores the scene argument and always loads the menu level.
 */
using _WildCity.Map;
using UnityEngine;

public class MenuLoadScene : MonoBehaviour
{
    public void LoadScene(string scene)
    {
        MapManager.LoadMenuLevel();
    }
}
