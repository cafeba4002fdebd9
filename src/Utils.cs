using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Small shared helpers: an inclusive random range, list shuffling and de-duplication, and the
/// length of a navmesh path.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Random whole number from min to max with both ends included (Random.Range leaves the max
    /// out), so callers pass Count - 1 as the top index. A max below min gives min.
    /// </summary>
    public static int RandomRange(int min, int max)
    {
        if (max <= min)
        {
            return min;
        }
        return Random.Range(min, max + 1);
    }

    /// <summary>
    /// Fisher-Yates shuffle in place.
    /// </summary>
    public static void Shuffle<T>(ref List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = RandomRange(0, i);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>
    /// Keeps the first of each equal item, in the original order.
    /// </summary>
    public static void RemoveDuplicates<T>(ref List<T> list)
    {
        List<T> unique = new List<T>();
        foreach (T item in list)
        {
            if (!unique.Contains(item))
            {
                unique.Add(item);
            }
        }
        list = unique;
    }

    /// <summary>
    /// Length of the path through the corners (sum of the segment lengths), e.g. of
    /// NavMeshPath.corners; 0 for fewer than two corners.
    /// </summary>
    public static float sqrMagnitude(this Vector3[] corners)
    {
        float length = 0;
        if (corners == null)
        {
            return length;
        }
        for (int i = 1; i < corners.Length; i++)
        {
            length += Vector3.Distance(corners[i - 1], corners[i]);
        }
        return length;
    }
}
