/*
 * Slides a panel of up to three level tasks up from below the camera, holds it, then slides it off
 * the top and closes it. Update moves the panel until it passes y = 0, waits three seconds, and
 * then lets it continue until y exceeds 820. A click starts the exit early, but only while the
 * panel stands still.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameTasksPanel : BaseWindow
{
	private const int SPEED = 1400;
	public tk2dUIItem AllWindowButton;
	
	private bool _isHiding;
	private bool _isMoving;
	public TextMeshController header;
	public TaskPanelNode[] taskPanels;

	private Transform myTransform;
	// Use this for initialization
	void Start ()
	{
		myTransform = transform;
		_isMoving = true;
		_isHiding = false;
		myTransform.parent = Camera.main.transform;
		myTransform.localPosition = new Vector3(0f, -820f, 39f);
	}

	public void Init(TaskData tasks) {
		for (int i = 0; i < taskPanels.Length; i++) {
			taskPanels[i].gameObject.SetActive(false);
		}
		
		// The visible panels are centred about 105 units apart: three sit at x -5, 100 and 205,
		// two at 47 and 153, and one at 100.
		if (tasks.Tasks.Count > 2){
			taskPanels[0].transform.localPosition = new Vector3(-5f, 0, -1f);
			taskPanels[1].transform.localPosition = new Vector3(100f, 0, -1f);
			taskPanels[2].transform.localPosition = new Vector3(205f, 0, -1f);
		}
		else if (tasks.Tasks.Count == 2){
			taskPanels[0].transform.localPosition = new Vector3(47f, 0, -1f);
			taskPanels[1].transform.localPosition = new Vector3(153f, 0, -1f);
		}
		else{
			taskPanels[0].transform.localPosition = new Vector3(100f, 0, -1f);
		}
		int index = 0;
		// At most three entries are shown, and any further ones are ignored.
		foreach (KeyValuePair<TaskType, int> pair in tasks.Tasks) {
			taskPanels[index].Init(pair.Key, pair.Value);
			taskPanels[index].gameObject.SetActive(true);
			index++;
			if (index >= 3) {
				break;
			}
		}
		header.Text = string.Format(LangManager.GetText(LangElement.LevelStartWindowHeader), AppController.GetInstance().GetCurrentReadableLevelNubmer());
		header.Commit();
	}
	
	void OnEnable () {
		AllWindowButton.OnClickUIItem += HideTaskPanel;
	}

	void OnDisable () {
		AllWindowButton.OnClickUIItem -= HideTaskPanel;
	}

	private void HideTaskPanel(tk2dUIItem obj) {
		// Ignored while the panel is moving, so clicks during the slide-in do nothing and the
		// timed hide does nothing after an early one.
		if (!_isMoving) {
			_isMoving = true;
			_isHiding = true;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (_isMoving) {
			// At 1400 units per second, each 820-unit leg takes about 0.6 seconds.
			myTransform.localPosition += new Vector3(0, SPEED * Time.deltaTime, 0);
			if (myTransform.localPosition.y > 0 && !_isHiding) {
				_isMoving = false;
				StartCoroutine(HideWithTimeout(3));
			}
		}

		if (myTransform.localPosition.y > 820) {
			OnWindowClose();
		}
    }

    private IEnumerator HideWithTimeout(int seconds) {
        yield return new WaitForSeconds(seconds);
        HideTaskPanel(AllWindowButton);
    }
}
