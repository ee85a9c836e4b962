/*
 * Static wrapper that loads any asset by path through Unity Resources.
 */
using System;
using UnityEngine;

public class ResourceManager
{
	public ResourceManager()
	{
	}

	public static UnityEngine.Object Load(string path)
	{
		return Resources.Load(path);
	}
}
