using System;

using UnityEngine;

/// <summary>
/// Font definition describing all properties of a font.
/// </summary>
[Serializable]
public class FontDefinition
{
    /// <summary>
    /// The TextAsset holding the font's definition, used together with the material below.
    /// </summary>
    public TextAsset fontDefinition;
    public Material material;
}
