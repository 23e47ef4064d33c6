/*
 * A hole is a plain item with default damage.
 */
using UnityEngine;

public class Hole : BaseItem
{
}
