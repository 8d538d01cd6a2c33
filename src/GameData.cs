/*
 * An empty ScriptableObject type that has only an explicit parameterless constructor.
 */
using UnityEngine;

public class  GameData : ScriptableObject
{
	public GameData()
	{

	}
}
