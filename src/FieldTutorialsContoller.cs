/*
 * Picks the tutorial for the current level and drives it from game events. Init scans a table of
 * level, tutorial type and level type entries. On a match it shows the first step, forces hints on
 * the field and, for bonus tutorials, puts BonusesController into tutorial mode. Later events
 * (swap ended, bonus selected, used or started, step finished) hide or advance the step in
 * Tutorials, which is indexed by the FieldTutorialType value. When the steps run out, a message
 * shows for two seconds. _isTutorialComplete starts true, so the gated events do nothing on levels
 * without a tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FieldTutorialsContoller : MonoBehaviour
{
    public Transform TutorialMasksParent;
    public GameObject[] TutorialGroup;
    public TextMeshController[] TutorialText;

    public GameObject YourselfGroup;
    public TextMeshController YourselfText;
    
    public GameObject[] BonusSelectMask;
    public TextMeshController[] BonusSelectText;
    public BonusesController BonusesController;
    private FieldTutorialType _currentTutorial;
    private TutorialLevelData[] _fieldTutorialData;
    public FieldTutorial[] Tutorials;
    [SerializeField]
    private FieldController _fc;
    
    private bool _isTutorialComplete = true;
    private int _bonusTutorialType = -1;
    
    public TutorialInitResult Init(float fieldScale, int season, int level, LevelType sublevel)
    {
        _currentTutorial = FieldTutorialType.None;
        var res = new TutorialInitResult();
        _fieldTutorialData = new TutorialLevelData[]
        {
            new TutorialLevelData(1, FieldTutorialType.ThreeInLine, LevelType.Normal),
            new TutorialLevelData(1, FieldTutorialType.JarLevel, LevelType.Jar),
            new TutorialLevelData(1, FieldTutorialType.TimeLevel, LevelType.Time),
            new TutorialLevelData(2, FieldTutorialType.FourInLine, LevelType.Normal),
            new TutorialLevelData(3, FieldTutorialType.FiveInLine, LevelType.Normal),
            new TutorialLevelData(6, FieldTutorialType.BonusSingle, LevelType.Normal),
            new TutorialLevelData(8, FieldTutorialType.Down, LevelType.Normal),
            new TutorialLevelData(9, FieldTutorialType.BonusLine, LevelType.Normal),
            new TutorialLevelData(13, FieldTutorialType.Mixer, LevelType.Normal),
            new TutorialLevelData(20, FieldTutorialType.Aquarium, LevelType.Normal),
            new TutorialLevelData(28, FieldTutorialType.Conch, LevelType.Normal),
            new TutorialLevelData(91, FieldTutorialType.Oil, LevelType.Normal),
            new TutorialLevelData(201, FieldTutorialType.Explosive, LevelType.Normal),
            new TutorialLevelData(801, FieldTutorialType.Coral, LevelType.Normal),
            new TutorialLevelData(921, FieldTutorialType.Turtle, LevelType.Normal),
        };
        
        // Every entry is tested and a later match overwrites an earlier one, so the last matching
        // entry wins.
        foreach (var tutorialData in _fieldTutorialData)
        {
            if (tutorialData.IsHaveTutorial(season, level, sublevel))
            {
                _currentTutorial = tutorialData.GetTutorialType();
            }
        }
        
        if (_currentTutorial != FieldTutorialType.None)
        {
            Debug.Log(fieldScale);
              _isTutorialComplete = false;
              // Casting to int means the order of the Tutorials array must follow the
              // FieldTutorialType numbering.
              var step = Tutorials[(int)_currentTutorial].ShowNextStep();
              Tutorials[(int)_currentTutorial].SetScale(fieldScale);
              // With zero steps, the first call already ends the tutorial, so Exist stays false
              // and no hints are forced.
              if (!step.TutorialEnds)
              {
                  if (IsBonusTutoral(_currentTutorial))
                  {
                      BonusesController.StartTutorialMode();
                  }
                  res.Exist = true;
                  _fc.ForceHintItems(step.HintCoords);
              }
        }
        
        return res;
    }
    
    /// <summary>
    /// These three types are the ones that run BonusesController in tutorial mode and advance on
    /// bonus events.
    /// </summary>
    bool IsBonusTutoral(FieldTutorialType type)
    {
        return type == FieldTutorialType.BonusSingle ||
                type == FieldTutorialType.BonusLine ||
                type == FieldTutorialType.Mixer;
    }
    
    /// <summary>
    /// After a swap, the step and the skip button are hidden, and ReportStepFinished shows the next
    /// step.
    /// </summary>
    public void ReportSwapEnded()
    {
        if (!_isTutorialComplete)
        {
            Tutorials[(int)_currentTutorial].HideCurrentStep();
            Tutorials[(int)_currentTutorial].HideSkipButton();
        }
    }
    
    IEnumerator WaitAndHideYourselfGroup()
    {
        yield return new WaitForSeconds(2f);
        YourselfGroup.SetActive(false);
    }
    
    public void OnBonusSelected()
    {
        // A tutorial skipped earlier ends BonusesController's tutorial mode at the next bonus
        // selection.
        if (Tutorials[(int)_currentTutorial].IsSkipped)
        {
            BonusesController.EndTutorialMode();
        }
        if (_isTutorialComplete != true && IsBonusTutoral(_currentTutorial))
        {
            var step = Tutorials[(int)_currentTutorial].ShowNextStep();
            // Steps shown after a bonus selection keep the skip button hidden.
            Tutorials[(int)_currentTutorial].HideSkipButton();
            if (step.TutorialEnds)
            {
                if (!Tutorials[(int)_currentTutorial].IsSkipped)
                {
                    YourselfGroup.SetActive(true);
                    YourselfText.Text = LangManager.GetText(Tutorials[(int)_currentTutorial].PostMessage);
                    YourselfText.Commit();
                    StartCoroutine(WaitAndHideYourselfGroup());
                    _isTutorialComplete = true;
                }
            }
            else
            {
                _fc.ForceHintItems(step.HintCoords);
            }
        }
    }
    
    /// <summary>
    /// Advances a bonus tutorial once the bonus effect has finished, forcing hints for the next
    /// step if one remains.
    /// </summary>
    public void OnBonusUseEnded()
    {
        if (_isTutorialComplete != true && IsBonusTutoral(_currentTutorial))
        {
            var step = Tutorials[(int)_currentTutorial].ShowNextStep();
            if (step.TutorialEnds)
            {
                if (!Tutorials[(int)_currentTutorial].IsSkipped)
                {
                    YourselfGroup.SetActive(true);
                    YourselfText.Text = LangManager.GetText(Tutorials[(int)_currentTutorial].PostMessage);
                    YourselfText.Commit();
                    StartCoroutine(WaitAndHideYourselfGroup());
                    _isTutorialComplete = true;
                }
            }
            else
            {
                _fc.ForceHintItems(step.HintCoords);
            }
        }
    }
    
    /// <summary>
    /// Hides the current step while a bonus is playing.
    /// </summary>
    public void OnBonuseUseStarted()
    {
        if (!_isTutorialComplete)
        {
            Tutorials[(int)_currentTutorial].HideCurrentStep();
        }
    }
    
    /// <summary>
    /// Advances a non-bonus tutorial after a move. In a skipped tutorial, the next report only
    /// marks completion and forces no further hints.
    /// </summary>
    public void ReportStepFinished()
    {
        if (!_isTutorialComplete)
        {
            var step = Tutorials[(int)_currentTutorial].ShowNextStep();
            if (step.TutorialEnds)
            {
                if (!Tutorials[(int)_currentTutorial].IsSkipped)
                {
                    YourselfGroup.SetActive(true);
                    YourselfText.Text = LangManager.GetText(Tutorials[(int)_currentTutorial].PostMessage);
                    YourselfText.Commit();
                    StartCoroutine(WaitAndHideYourselfGroup());
                    _isTutorialComplete = true;
                }
                else
                {
                    _isTutorialComplete = true;
                }
            }
            else
            {
                if (!Tutorials[(int)_currentTutorial].IsSkipped)
                {
                    _fc.ForceHintItems(step.HintCoords);
                }
                else
                {
                    _isTutorialComplete = true;
                }
            }
        }
    }
    
    /// <summary>
    /// Also returns true on levels that have no tutorial.
    /// </summary>
    public bool GetTutorialState()
    {
        return _isTutorialComplete;
    }
}

/// <summary>
/// Init sets only Exist.
/// </summary>
public class TutorialInitResult
{
    public List<ItemCoords> Coords;
    public bool Exist;
    
}
