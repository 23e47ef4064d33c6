using UnityEngine;
using System;

/// <summary>
/// Plays the window's star reveal and calls the given callback when it is done. StartAnimation
/// shows one glow per earned star and starts the animator. EmmitPartcles bursts particles and shows
/// star i, and OnAimationEnds invokes the stored callback.
/// </summary>
public class WindowStarAnimationController : MonoBehaviour
{
    const string ACTIVATED = "activated";

    public ParticleSystem[] ParicleSystems;

    private Action _callback;

    public GameObject [] Glows;
    public Animator MainAnimator;
    public GameObject[] Stars;
    private int _totalStars;

    void Start()
    {
    }

    public void StartAnimation(int stars, Action callback)
    {
        // With zero stars the callback runs at once, and nothing is animated or stored.
        if (stars == 0)
        {
            callback();
            return;
        }
        _callback = callback;
        _totalStars = stars;
        for (int i = 0; i < Glows.Length; i++)
        {
            if (i < stars)
            {
                Glows[i].SetActive(true);
            }
            else
            {
                Glows[i].SetActive(false);
            }
            
        }

        MainAnimator.SetBool(ACTIVATED,true);
    }

    public void EmmitPartcles(int i)
    {
        ParicleSystems[i].Emit(100);
        ActivateStar(i);
    }

    public void ActivateStar(int i)
    {
        // Stars beyond the earned count or beyond the array stay hidden.
        if (i < Stars.Length && i < _totalStars)
        {
            Stars[i].SetActive(true);
        }
    }

    public void OnAimationEnds()
    {
        if (_callback != null)
        {
            _callback();

        }
    }




}
