/*
 * Plays the one shared diamond-collect particle system at a given world position, moving that same
 * instance for each call.
 */
using _WildCity.Map;
using THUtils;
using UnityEngine;

public class IngameParticleManager : Singleton<IngameParticleManager>
{
    [SerializeField]
    private ParticleSystem _diamondCollectParticle;

    public void SpawnDiamondParticle(Point worldPosition)
    {
        _diamondCollectParticle.transform.position = worldPosition;
        _diamondCollectParticle.Play();
    }
}
