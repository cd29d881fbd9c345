// Stand-in for the iTween path library, written from the scripts' calls: named paths of nodes and a
// point at a fraction along them, interpolated between neighbouring nodes. Not the real library.
using System;
using System.Linq;
using UnityEngine;

/// <summary>A named path laid out in the scene.</summary>
public class iTweenPath : MonoBehaviour
{
	public string pathName;
	public Vector3[] nodes;

	/// <summary>The nodes of the scene's path of that name.</summary>
	public static Vector3[] GetPath(string requestedName) =>
		Engine.objects.Select(o => o.GetComponent<iTweenPath>()).First(p => p != null && p.pathName == requestedName).nodes;
}

public static class iTween
{
	/// <summary>The point at percent (kept within 0..1) of the way from the first node to the last.</summary>
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		float along = Math.Clamp(percent, 0, 1) * (path.Length - 1);
		int i = Math.Min((int)along, path.Length - 2);
		return path[i] + (path[i + 1] - path[i]) * (along - i);
	}
}
