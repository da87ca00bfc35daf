using UnityEngine;

/// <summary>
/// The bug's own crawling on the ground while enabled, its legs stepping as it goes.
/// </summary>
public class Spider : MonoBehaviour {

  public float crawlSpeed = 0.5f;
  public float stepRate = 8f;
  public Transform[] legs;
  public LayerMask groundMask = ~0;

  private float animationTime;

  /// <summary>
  /// Lands upright on what lies below, facing a random way.
  /// </summary>
  private void OnEnable() {
    RaycastHit hit;
    if (Physics.Raycast(transform.position, Vector3.down, out hit, 100f, groundMask)) {
      transform.position += Vector3.down * hit.distance;
    }
    transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
  }

  private void Update() {
    transform.localPosition += transform.forward * (crawlSpeed * Time.deltaTime);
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
