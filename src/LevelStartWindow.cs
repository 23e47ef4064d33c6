/*
 * Level start window with no members of its own; all of its behaviour comes from BaseLevelWindow.
 */
using UnityEngine;

public class LevelStartWindow : BaseLevelWindow {
}
