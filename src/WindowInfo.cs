/*
 * Serializable record pairing a path string with a WindowType value.
 */
using System;

[Serializable]
public class WindowInfo
{
	public string Path;
	public WindowType Type;
}
