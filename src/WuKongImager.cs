/*
 * Plays the start animation each time the object is enabled and asks the view to play narration
 * 0.8 s later; hiding stops the narration, triggers back and deactivates the object once that clip
 * nearly ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WuKongImager : MonoBehaviour {
    public WuKongView controller;
    public Animator _animator;

    void OnEnable() {
        ShowAni();
    }

	public void ShowAni () {
        _animator.SetTrigger("start");
        StartCoroutine(Waiting());
    }

    IEnumerator Waiting() {
        yield return new WaitForSeconds(0.8f);
        controller.PlayVoice();
    }

    public void HideAni () {
        controller.StopVoice();
        _animator.SetTrigger("back");
        StartCoroutine(ChectAnimation());
    }

    IEnumerator ChectAnimation () {
        yield return new WaitForEndOfFrame();
        while (true) {
            AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForEndOfFrame();
            // The state is read before the wait, so each check uses the previous frame's info, and
            // the loop ends once back passes 99% of its normalized time.
            if (info.IsName("back") && info.normalizedTime > 0.99f) break;
        } 
        gameObject.SetActive(false);
    }
}
