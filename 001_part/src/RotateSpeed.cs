using UnityEngine;

public partial class Rotate {
  /// <summary>Euler degrees turned per second; Start also turns a random fraction of it once.</summary>
  public Vector3 speed;
}
