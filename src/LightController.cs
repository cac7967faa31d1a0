/*
 * Disables the attached Light in Start and lets any code turn it on or off through static methods
 * that share one static reference.
 */
using UnityEngine;

public class LightController : MonoBehaviour
{

    private static Light _light;

    // Use this for initialization
    void Start()
    {
        _light = GetComponent<Light>();
        _light.enabled = false;
    }

    public static void TurnOnLight()
    {
        _light.enabled = true;
    }

    public static void TurnOffLight()
    {
        _light.enabled = false;
    }
}
