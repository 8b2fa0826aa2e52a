using System;
using UnityEngine;

[Serializable]
public partial class CarCamAround : MonoBehaviour {
  public CarCamAround() {
    this.distance = 5f;
    this.heightDamping = 2f;
    this.rotationDamping = 3f;
    this.lastPos = Vector3.zero;
    this.currentVelocity = Vector3.zero;
  }

  public virtual void LateUpdate() {
    if (!this.target) return;
    this.lastPos = this.target.position;
    this.rot += Time.deltaTime;
    this.wantedRotationAngle = -45f - (this.rot * 30f);
    float currentHeight = this.transform.position.y;
    Quaternion currentRotation = Quaternion.Euler(0f, this.wantedRotationAngle, 0f);
    Vector3 wantedPosition = this.target.position;
    wantedPosition -= currentRotation * Vector3.forward * this.distance;
    wantedPosition.y = currentHeight;
    this.transform.position = Vector3.Lerp(this.transform.position, wantedPosition, Time.deltaTime * 10f);
    this.transform.LookAt(this.target.position);
  }

  public virtual void Main() {
  }
}
