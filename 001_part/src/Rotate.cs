using System;
using UnityEngine;

[Serializable]
public partial class Rotate : MonoBehaviour {
  public Rotate() {
  }

  public virtual void Start() => this.transform.Rotate(this.speed * UnityEngine.Random.Range(0f, 1f));

  public virtual void Update() => this.transform.Rotate(this.speed * Time.deltaTime);

  public virtual void Main() {
  }
}
