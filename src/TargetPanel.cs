/*
 * Each time this object is enabled, waits 0.1 s, then resets the place button through
 * SlamController.
 */
using UnityEngine;

public class TargetPanel : MonoBehaviour
{
    private void OnEnable()
	{
        Invoke("Delay", 0.1f);
    }

    private void Delay()
	{
        SlamController.Instance.ShowInputBtn();
    }
}
