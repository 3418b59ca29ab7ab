using System;
using UnityEngine;

/// <summary>
/// Entry i of Names and MaterialSets belongs to the player with index i.
/// </summary>
public class PlayerColors : ScriptableObject
{
    public string[] Names;
    public MaterialSet[] MaterialSets;
}

[Serializable]
public class MaterialSet
{
    public Material[] Materials;
}
