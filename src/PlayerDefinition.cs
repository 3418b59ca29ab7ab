/*
 * Start points add themselves to a static list while enabled and leave it when disabled.
 * ShuffleStartPositionsInPlace reorders the list with a Fisher–Yates pass, so players who pick a
 * start point by join index get random spawns.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerDefinition : MonoBehaviour
{
    public static List<PlayerDefinition> StartPositions { get; } = new List<PlayerDefinition>();

    public static void ShuffleStartPositionsInPlace()
    {
        for (int i = StartPositions.Count - 1; i > 0; i--)
        {
            int randomIndex = Random.Range(0, i + 1);
            (StartPositions[i], StartPositions[randomIndex]) = (StartPositions[randomIndex], StartPositions[i]);
        }
    }

    public void OnEnable()
    {
        StartPositions.Add(this);
    }

    public void OnDisable()
    {
        StartPositions.Remove(this);
    }
}
