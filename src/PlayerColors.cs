/*
 * Holds player color names and material sets in two arrays.
 */
using System;
using UnityEngine;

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
