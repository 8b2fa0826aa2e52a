using UnityEngine;

/// <summary>
/// The demo's main cube: registers itself as SENBDLGlobal.mainCube so the orbiting cubes can read its glow colour.
/// </summary>
public class SENBDLGlobal : MonoBehaviour
{
    /// <summary>The main cube of the scene (the last one awoken).</summary>
    public static SENBDLGlobal mainCube;

    /// <summary>The colour the main cube glows with.</summary>
    public Color glowColor = Color.white;

    void Awake()
    {
        mainCube = this;
    }
}
