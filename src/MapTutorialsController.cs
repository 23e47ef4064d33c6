/*
 * Holds the scene references the map tutorial uses: tip text, checkpoint group and map scroller.
 */
using UnityEngine;

public class MapTutorialsController : BaseModeTutorialController
{
    public TextMeshController SelectCheckPointTip;
    public GameObject SelectCheckpointGroup;
    public MapScrollController MapScrollController;

	
}
