/*
 * Serializable renderer array; PlayerController recolours each entry by its index.
 */
using System;
using UnityEngine;

[Serializable]
public class MeshRendererSet
{
    public MeshRenderer[] meshRenders;
}
