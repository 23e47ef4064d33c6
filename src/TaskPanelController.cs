/*
 * Lays out the task panel for a level's tasks and maps each TaskType to the node showing it, so
 * count updates and target positions reach the right node. More than two tasks get a 250-wide
 * panel with three nodes at x -80, 0 and 80; otherwise the panel is 200 wide with two nodes at
 * ±50. ReportActionEnabled moves the panel and makes every node recache its world position.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskPanelController : MonoBehaviour
{
    [SerializeField]
    private TaskPanelNode[] nodes;
    [SerializeField]
    private tk2dSlicedSprite panel;

    private Dictionary<TaskType, int> _indexes;
    
    [SerializeField]
    private Transform panelTransform;
    [SerializeField]
    private Vector3 centerPosition;
    [SerializeField]
    private Vector3 leftPosition;

    public void Init(TaskData currentTask)
    {
        var nodeIndex = 0;
        _indexes = new Dictionary<TaskType, int>();
        
        foreach (var taskPanelNode in nodes)
        {
            taskPanelNode.Deactivate();
        }
        // This needs at least three nodes when there are more than two tasks, and two otherwise.
        if (currentTask.Tasks.Count > 2)
        {
            panel.dimensions = new Vector2(250f,panel.dimensions.y);
            ChangeNodePos(nodes[0].transform, -80); 
            ChangeNodePos(nodes[1].transform, 0); 
            ChangeNodePos(nodes[2].transform, 80);
        }
        else
        {
            panel.dimensions = new Vector2(200f,panel.dimensions.y);
            ChangeNodePos(nodes[0].transform, -50); 
            ChangeNodePos(nodes[1].transform, 50);
        }
        foreach (var task in currentTask.Tasks)
        { 
            if (nodeIndex < nodes.Length)
            {
                nodes[nodeIndex].Init(task.Key, task.Value);
                _indexes.Add(task.Key, nodeIndex);
            }
            // The index advances even past nodes.Length, so extra tasks get no entry, and
            // RefreshText and GetTargetPos ignore them.
            nodeIndex++;
        }
    }

    void ChangeNodePos(Transform nodeTransform, int xPos)
    {
        nodeTransform.localPosition = new Vector3(xPos, nodeTransform.localPosition.y, nodeTransform.localPosition.z);
    }
    
    public void RefreshText(TaskType type, int value)
    {   
        if (_indexes.ContainsKey(type))
        {
            nodes[_indexes[type]].RefreshText(value);
        }
    }
    
    /// <summary>
    /// Returns Vector3.zero for a type that has no node on the panel.
    /// </summary>
    public Vector3 GetTargetPos(TaskType type)
    {
        Vector3 res = Vector3.zero;
        
        if (_indexes.ContainsKey(type))
        {
            return nodes[_indexes[type]].GetPos();
        }
        
        return res;
    }

    /// <summary>
    /// Moving the panel makes the nodes' cached world positions stale, hence the RefreshPos pass
    /// afterwards.
    /// </summary>
    public void ReportActionEnabled(bool isActionEnabled)
    {
        Debug.Log(isActionEnabled);
        if (isActionEnabled)
        {
            panelTransform.localPosition = leftPosition;
        }
        else
        {
            panelTransform.localPosition = centerPosition;
        }
        
        foreach(var node in nodes)
        {
            node.RefreshPos();
        }
    }
}
