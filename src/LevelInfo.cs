/*
 * Contract for objects that can describe a level as a string.
 */
using UnityEngine;

public interface LevelInfo 
{
	string GetAsString();
}
