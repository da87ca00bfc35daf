using UnityEngine;

/// <summary>
/// The bug's own crawling along its facing while enabled, its legs stepping as it goes.
/// </summary>
public class Spider : MonoBehaviour {

  public float crawlSpeed = 0.5f;
  public float stepRate = 8f;
  public Transform[] legs;

  private float animationTime;

  private void Update() {
    Vector3 f = transform.forward;
    f.y = 0f;
    transform.localPosition += f.normalized * (crawlSpeed * Time.deltaTime);
    animationTime += Time.deltaTime * stepRate;
    Animate(animationTime);
  }

  /// <summary>
  /// Poses the legs for animation time t; neighbouring legs swing in opposite phase.
  /// </summary>
  public void Animate(float t) {
    for (int i = 0; i < legs.Length; i++) {
      legs[i].localRotation = Quaternion.Euler(0f, Mathf.Sin(t + i * Mathf.PI) * 25f, 0f);
    }
  }
}
