/*
 * Every half second after being enabled, checks whether the attached particle system, children
 * included, still has live particles, and once none remain deactivates or destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 粒子全部结束后自毁或停用
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {
    public bool OnlyDeactivate;

    void OnEnable() {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive() {
        while (true) {
            yield return new WaitForSeconds(0.5f);
            if (!GetComponent<ParticleSystem>().IsAlive(true)) {
                // After deactivation, enabling the object again restarts this check through
                // OnEnable.
                if(OnlyDeactivate) {
                    gameObject.SetActive(false);
                } else {
                    GameObject.Destroy(gameObject);
                }
                break;
            }
        }
    }
}
