using UnityEngine;

/// <summary>
/// Grayscale screen filter: holds how much of the picture is turned to gray.
/// </summary>
public class CameraFilterPack_Color_GrayScale : MonoBehaviour
{
    /// <summary>Strength of the gray, 0 (full colour) to 1 (all gray).</summary>
    [Range(0f, 1f)]
    public float _Fade;
}
