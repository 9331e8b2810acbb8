// Stand-in for the NativeShare plug-in: the phone's share sheet; here it prints what it would share.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
	readonly List<string> files = new List<string>();

	public NativeShare AddFile(string filePath)
	{
		files.Add(filePath);
		return this;
	}

	public void Share()
	{
		Engine.Log("NativeShare: share " + string.Join(", ", files));
	}
}
