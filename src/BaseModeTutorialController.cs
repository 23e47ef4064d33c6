/*
 * Runs a tutorial only for season 0, level 0: every handler returns early for any other season or
 * level, and the mode and play handlers also return once the player has skipped. Pressing play, or
 * the skip button, hides the tutorial groups of all three modes and the skip button. The skip flag
 * is cleared only when mode selection starts again.
 */
using UnityEngine;

public class BaseModeTutorialController : MonoBehaviour
{
    public GameObject[] NormalModeGroups;
    public TextMeshController[] NormalModeTips;

    public GameObject[] JarModeGroups;
    public TextMeshController[] JarModeTips;

    public GameObject[] TimeModeGroups;
    public TextMeshController[] TimeModeTips;


    public tk2dUIItem SkipTutorialButton;

    /// <summary>
    /// Set by the skip button and cleared by OnModeSelectionStart; while set, the mode and play
    /// handlers do nothing.
    /// </summary>
    private bool _isSkipped;

    public bool OnModeSelectionStart(int season, int level)
    {
        _isSkipped = false;

        if (season != 0 || level != 0)
            return false;

        bool result = false;

        return result;
    }

    public void OnNormalModeSelected(int season, int level)
    {
        if (season != 0 || level != 0 || _isSkipped)
            return;
    }

    public void OnJarModeSelected(int season, int level)
    {
        if (season != 0 || level != 0 || _isSkipped)
            return;
    }

    public void OnTimeModeSelected(int season, int level)
    {
        if (season != 0 || level != 0 || _isSkipped)
            return;
    }

    public void OnPlayButtonPressed(int season, int level)
    {
        if (season != 0 || level != 0 || _isSkipped)
            return;

        // JarModeGroups and TimeModeGroups need at least as many entries as NormalModeGroups,
        // since all three are indexed by its length.
        for (int i = 0; i < NormalModeGroups.Length; i++)
        {
            NormalModeGroups[i].SetActive(false);
            JarModeGroups[i].SetActive(false);
            TimeModeGroups[i].SetActive(false);
        }
        SkipTutorialButton.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        SkipTutorialButton.OnClickUIItem += OnSkipButtonClick;
    }

    private void OnDisable()
    {
        SkipTutorialButton.OnClickUIItem -= OnSkipButtonClick;
    }

    private void OnSkipButtonClick(tk2dUIItem obj)
    {
        // This runs before _isSkipped is set, because OnPlayButtonPressed returns early once the
        // flag is true.
        OnPlayButtonPressed(0, 0);
        SkipTutorialButton.gameObject.SetActive(false);
        _isSkipped = true;
    }
}
