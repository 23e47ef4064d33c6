/*
 * An empty class with no base type, members or behaviour.
 */
using UnityEngine;

public class SaveFriendWindow{
	
}
