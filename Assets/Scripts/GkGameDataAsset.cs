/*
 * Holds one serializable piece of game data: a version number, a name and the data text. It is
 * filled either by copying another GkGameDataAsset or by setting the three values directly.
 */
using System;
using UnityEngine;

[Serializable]
public class GkGameDataAsset
{
	public int			nDataVersion;
	public string		szDataName = string.Empty;
	public string		szDataString = string.Empty;

	public int GameDataVersion { get { return nDataVersion; } }
	public string GameDataName { get { return szDataName; } }
	public string GameDataString { get { return szDataString; } }

	/// <summary>
	/// Copies all three fields through the source's read-only properties. Passing null throws.
	/// </summary>
	public void SetGameData(GkGameDataAsset pkinfo)
	{
		nDataVersion	= pkinfo.GameDataVersion;
		szDataName		= pkinfo.GameDataName;
		szDataString	= pkinfo.GameDataString;
	}

	public void SetGameData(int ver, string name, string data)
	{
		nDataVersion	= ver;
		szDataName		= name;
		szDataString	= data;
	}
}
