using System.Collections.Generic;

/// <summary>
/// A level's goals, target to remaining count in the order they are shown, and its limits.
/// </summary>
public class TaskData {
	public Dictionary<TaskType, int> Tasks = new Dictionary<TaskType, int>();
	public TermsData Terms = new TermsData();

	public bool HasTaskItem(TaskType type) {
		return Tasks.ContainsKey(type);
	}

	/// <summary>
	/// A copy with counters of its own; the limits are shared.
	/// </summary>
	public TaskData CloneTaskItems() {
		TaskData copy = new TaskData();
		copy.Tasks = new Dictionary<TaskType, int>(Tasks);
		copy.Terms = Terms;
		return copy;
	}
}
