using UnityEngine;

public partial class CarCamAround {
  /// <summary>The object the camera circles and looks at; without it the camera stays still.</summary>
  public Transform target;

  /// <summary>How far from the target the camera circles (5).</summary>
  public float distance;

  /// <summary>Height damping (2); LateUpdate keeps the camera's own height instead.</summary>
  public float heightDamping;

  /// <summary>Rotation damping (3); LateUpdate sets the angle directly instead.</summary>
  public float rotationDamping;

  /// <summary>Seconds spent circling; the angle turns 30 degrees per second.</summary>
  public float rot;

  /// <summary>The yaw taken this frame: -45 - rot * 30 degrees.</summary>
  public float wantedRotationAngle;

  /// <summary>The target's position at the last LateUpdate.</summary>
  public Vector3 lastPos;

  /// <summary>A smoothing velocity (zero; not used by LateUpdate).</summary>
  public Vector3 currentVelocity;
}
