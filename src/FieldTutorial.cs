/*
 * Runs one tutorial as a sequence of step objects. Each call to ShowNextStep hides the previous
 * step, shows the current one with its localized tip, returns the cells to hint and advances the
 * step index. Once the steps run out, the tutorial hides its skip button and deactivates itself. A
 * click on the skip button takes the same exit but also sets IsSkipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FieldTutorial : MonoBehaviour
{
    public TutorialStepObject[] Steps;
    public GameObject MaskForResize;
    public tk2dUIItem SkipButton;
    private int _currentStep;
    public bool IsSkipped = false;
    public LangElement PostMessage = LangElement.TutorialYourself;

    public void SetScale(float scale)
    {
        foreach (var tutorialStep in Steps)
        {
            // Bonus-select steps keep their authored scale.
            if (!tutorialStep.IsBonusSelect)
            {
                tutorialStep.Root.transform.localScale = new Vector3(scale, scale, 1f);
            }
        }
    }
    
    void OnEnable()
    {
        // The tutorial subscribes while enabled and unsubscribes on disable, so a hidden tutorial
        // ignores skip clicks.
        SkipButton.OnClickUIItem += EndTutorial;
    }
    
    void OnDisable()
    {
        SkipButton.OnClickUIItem -= EndTutorial;
    }
    
    public ShowTutorialResult ShowNextStep()
    {
        SkipButton.gameObject.SetActive(true);
        ShowTutorialResult result = new ShowTutorialResult();
        if (_currentStep < Steps.Length)
        {
            if (_currentStep > 0)
            {
                Steps[_currentStep-1].Root.SetActive(false);
            }
            
            Steps[_currentStep].Root.SetActive(true);
            
            
            Steps[_currentStep].TextMesh.Text = LangManager.GetText(Steps[_currentStep].Tip);
            Steps[_currentStep].TextMesh.Commit();
            
            result.HintCoords = Steps[_currentStep].HintCoords;
            // _currentStep always points at the next step to show, which makes the visible step
            // _currentStep-1.
            _currentStep++;
            result.TutorialEnds = false;
        }
        else
        {
            EndTutorial();
            result.TutorialEnds = true;
        }
        return result;
    }
    
    /// <summary>
    /// obj is non-null only when the button click invokes this method, which is what separates a
    /// skip from a natural end.
    /// </summary>
    void EndTutorial(tk2dUIItem obj = null)
    {
        if (obj != null)
        {
            IsSkipped = true;
        }
        HideSkipButton();
        gameObject.SetActive(false);    
    }
    
    public void HideSkipButton()
    {
        SkipButton.gameObject.SetActive(false);
    }
    
    public void HideCurrentStep()
    {
        if (_currentStep > 0)
        {
            Steps[_currentStep-1].Root.SetActive(false);
        }
    }
}

/// <summary>
/// When TutorialEnds is true, HintCoords is left null.
/// </summary>
public class ShowTutorialResult
{
    public bool TutorialEnds;
    public List<ItemCoords> HintCoords;
}

[Serializable]
public class TutorialStepObject
{
    public GameObject Root;
    public TextMeshController TextMesh;
    public LangElement Tip;
    public List<ItemCoords> HintCoords;
    public bool IsBonusSelect;
}
