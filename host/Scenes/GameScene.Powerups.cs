/*
 * Builds the three powerup markers under the player's transform and the bird, then switches them
 * on together. Each reference is filled by field name with a child particle system, a clip, a
 * curve or a renderer. BuildPowerups runs last in Build, after the main objects are activated, and
 * it reads s.Player, so the player must exist by then.
 */
using _WildCity.Menu;
using _WildCity.PowerUp;
using UnityEngine;
using static WildCity.Host.Wiring;

namespace WildCity.Host
{
    // The game scene's part for the powerups: the markers the powerups show on the animal (shield, magnet, dash) and
    // the bird that carries it.
    public sealed partial class GameScene
    {
        public ShieldMarker ShieldMarker;
        public MagnetMarker MagnetMarker;
        public DashMarker DashMarker;
        public Bird Bird;

        /// <summary>
        /// Each marker's particle systems are made through Child below the marker, so they follow
        /// the marker and, through it, the player.
        /// </summary>
        static void BuildPowerups(GameScene s)
        {
            var player = s.Player.transform;
            s.ShieldMarker = Marker<ShieldMarker>("ShieldMarker", player);
            // The renderer goes on the marker's own object, so the GetComponent at the end of this
            // block finds this same renderer and hides it until the shield shows.
            Set(s.ShieldMarker, "_renderer", s.ShieldMarker.gameObject.AddComponent<MeshRenderer>());
            Set(s.ShieldMarker, "_showScaleCurve", Curve(0f, 0f, 1f, 1f));
            Set(s.ShieldMarker, "_hitParticles", Child<ParticleSystem>("HitParticles", s.ShieldMarker.transform));
            Set(s.ShieldMarker, "_endParticles", Child<ParticleSystem>("EndParticles", s.ShieldMarker.transform));
            Set(s.ShieldMarker, "_hitAudioClip", Clip("ShieldHit"));
            // The collision plane starts inactive and is handed over as a GameObject; the string
            // has to match the component's field name letter for letter.
            var plane = Child<Transform>("EndParticleCollisionPlane", s.ShieldMarker.transform).gameObject;
            plane.SetActive(false);
            Set(s.ShieldMarker, "_endParticleCollisinPlane", plane);
            s.ShieldMarker.GetComponent<MeshRenderer>().enabled = false;

            s.MagnetMarker = Marker<MagnetMarker>("MagnetMarker", player);
            var magnet = Child<ParticleSystem>("MagnetParticles", s.MagnetMarker.transform);
            // This Set targets the particle system itself, not the marker.
            Set(magnet, "_looping", true);
            Set(s.MagnetMarker, "_particles", magnet);

            s.DashMarker = Marker<DashMarker>("DashMarker", player);
            Set(s.DashMarker, "_particleSystemWarmup", Child<ParticleSystem>("DashWarmup", s.DashMarker.transform));
            Set(s.DashMarker, "_particleSystem", Child<ParticleSystem>("DashParticles", s.DashMarker.transform));

            s.Bird = Make<Bird>("Bird");
            Set(s.Bird, "_pickupSound", Clip("BirdPickup"));
            Set(s.Bird, "_flightLoop", Clip("BirdFlight"));

            Activate(s.ShieldMarker, s.MagnetMarker, s.DashMarker, s.Bird);
        }

        /// <summary>
        /// A freshly made object has a zero local position, and SetParent with false keeps it, so
        /// each marker sits at the parent's origin.
        /// </summary>
        static T Marker<T>(string name, Transform parent) where T : Component
        {
            var marker = Make<T>(name);
            marker.transform.SetParent(parent, false);
            return marker;
        }
    }
}
