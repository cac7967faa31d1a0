// Stand-in for Marmoset Skyshop (mset): skies are components; the scene's SkyManager keeps the
// global sky that BlendToGlobalSky sets, and logs it. Nothing is rendered.
using UnityEngine;

namespace mset
{
    public class Sky : MonoBehaviour { }

    public class SkyManager : MonoBehaviour
    {
        public Sky GlobalSky { get; private set; }
        public static SkyManager Get() { return FindObjectOfType<SkyManager>(); }
        public void BlendToGlobalSky(Sky next) { BlendToGlobalSky(next, 0.7f); }
        public void BlendToGlobalSky(Sky next, float blendTime)
        {
            GlobalSky = next;
            Debug.Log("[mset] blend to global sky " + (next == null ? "none" : next.name));
        }
    }
}
