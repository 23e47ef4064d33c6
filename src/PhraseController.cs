/*
 * Shows a phrase sprite chosen by level, lets its Animator run for AnimationTime seconds, then
 * hides the object again.
 */
using System.Collections;
using UnityEngine;

public class PhraseController : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite graphics;
    [SerializeField]
    private Animator animator;

    float AnimationTime = 0.8f;

    public void PlayAnimation(int level)
    {
        // The level is clamped to 1 through 5, so 7 shows "phrase5" and 0 shows "phrase1".
        if (level >= 5)
        {
            level = 5;
        }

        if (level <= 1)
        {
            level = 1;
        }

        // The object must be active before StartCoroutine, because Unity cannot start a coroutine
        // on an inactive object.
        gameObject.SetActive(true);

        graphics.SetSprite("phrase" + level);

        StartCoroutine(Play());
    }


    IEnumerator Play()
    {
        animator.enabled = true;

        yield return new WaitForSeconds(AnimationTime);

        animator.enabled = false;

        gameObject.SetActive(false);
    }
}
