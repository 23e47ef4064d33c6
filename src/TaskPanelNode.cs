/*
 * Handles one slot of the task panel: it shows an icon chosen by TaskType and a number, and caches
 * its world position for GetPos. The position is captured in Init and again only in RefreshPos, so
 * if the node moves without RefreshPos, GetPos keeps returning the old spot.
 */
using UnityEngine;

public class TaskPanelNode : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite taskIcon;
    [SerializeField]
    private TextMesh taskText;
    
    Vector3 _pos;
    
    public void Init(TaskType type, int value)
    {
        gameObject.SetActive(true);
        taskIcon.SetSprite(GetTaskSpriteName(type));
        RefreshText(value);
        // The position is captured after the controller has set the node's local x, so it reflects
        // the final layout.
        _pos = transform.position;
    }
    
    public void RefreshPos()
    {
        _pos = transform.position;
    }
    
    public Vector3 GetPos()
    {
        return _pos;
    }
    
    public void RefreshText(int value)
    {
        // The count is written as a plain integer; for example, 12 shows as "12".
        taskText.text = value.ToString();
    }
    
    /// <summary>
    /// A type without a case maps to an empty sprite name.
    /// </summary>
    string GetTaskSpriteName(TaskType type)
    {
        switch (type)
        {
            case TaskType.anyColor:
                return "taskFishAny";
            case TaskType.package:
                return "taskPackage";
            case TaskType.jar:
                return "taskJar";
            case TaskType.boot:
                return "taskBoot";
            case TaskType.red:
                return "taskFishRed";
            case TaskType.green:
                return "taskFishGreen";
            case TaskType.blue:
                return "taskFishBlue";
            case TaskType.yellow:
                return "taskFishYellow";
            case TaskType.purple:
                return "taskFishPurple";
            case TaskType.orange:
                return "taskFishOrange";
            case TaskType.white:
                return "taskFishWhite";
            case TaskType.anchor:
                return "taskAnchor";
            case TaskType.bottle:
                return "taskBottle";
            case TaskType.wheel:
                return "taskWheel";
            case TaskType.star:
                return "taskStar";
            case TaskType.turtle:
            return "taskTurtle";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Hides the slot; Init makes it visible again.
    /// </summary>
    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
