/*
 * Balance asset holding the version parts; MakeVersionString joins major, minor, build and
 * revision with dots. DlcVersion is not part of that string. Each setter logs the new value before
 * storing it.
 */
using System;
using UnityEngine;

public class GameVersion : BalanceObject
{
	public readonly int MajorNumber;
	public readonly int MinorNumber;
	public int BuildNumber;
	public string SvnRevision;
	public string DlcVersion;

	public string MakeVersionString()
	{
		return MajorNumber + "." + MinorNumber + "." + BuildNumber + "." + SvnRevision;
	}

	public void SetBuildNumber(int buildNumber)
	{
		Debug.Log("Set Build Number = " + buildNumber);
		BuildNumber = buildNumber;
	}

	public void SetSvnRevision(string svnRevision)
	{
		Debug.Log("Set SVN Revision = " + svnRevision);
		SvnRevision = svnRevision;
	}

	public void SetDlcVersion(string dlcVersion)
	{
		Debug.Log("Set DLC Version = " + dlcVersion);
		DlcVersion = dlcVersion;
	}
}
