/*
 * Coral is a plain item that keeps the default damage behaviour.
 */
using UnityEngine;

public class Coral : BaseItem
{
}
