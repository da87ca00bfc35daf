/*
 * Runs a scripted night scene. Update moves the meteor along a fixed direction every frame, while
 * a coroutine plays a bottle sip, then a rumble that swells with camera shake as a light object
 * grows, then fades the rumble out, plays a second sip and loads build scene 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ForestNight : MonoBehaviour {

  public Transform meteor;
  public Transform slight;
  public Transform bottle;
  public AudioSource rumble, sipSfx;
  /// <summary>
  /// Velocity in local units per second. Awake moves the meteor back by five seconds of travel, so
  /// it reaches its placed position after five seconds.
  /// </summary>
  private static readonly Vector3 DIR = new Vector3(0f, -15f, 10f) * 30f;


  private void Awake() {
    meteor.localPosition -= 5f * DIR;
    StartCoroutine(night());
  }


  private void Update() {
    meteor.localPosition += Time.deltaTime * DIR;
  }


  private IEnumerator sip() {
    var time = 0f;

    // Time runs at a quarter speed, so a sip takes four seconds; s goes 0 to 1 and back to 0,
    // moving the bottle to the mouth and back.
    while (time < 1f) {
      var s = Mathf.Sin(time * Mathf.PI);
      var prev = time;

      bottle.localPosition = Vector3.Lerp(new Vector3(0.96f, -0.92f, 0.59f), new Vector3(0.14f, -0.37f, 0.5f), s);
      bottle.localRotation = Quaternion.Euler(-90f - s * 40f, 0f, 77.4f);

      time += Time.deltaTime * 0.25f;

      // Fires once, on the frame time crosses 0.5, the point where the bottle is nearest the
      // mouth.
      if (time >= 0.5f && prev < 0.5f) {
        sipSfx.Play();
      }

      yield return null;
    }
  }

  private IEnumerator night() {
    yield return sip();
    yield return new WaitForSeconds(1.5f);

    var ct = Camera.main.transform;
    rumble.volume = 0f;
    rumble.Play();

    var time = 0f;

    while (time < 1f) {
      // Volume stays 0 for the first half second, then rises linearly to about 1; the shake scales
      // with it.
      rumble.volume = Mathf.Max(0f, time - 0.5f) * 2f;
      ct.localPosition += Random.onUnitSphere * Mathf.Sin(time * 10f) * 0.1f * rumble.volume;
      // Pow(time, 4) keeps the light small at first, then grows it fast toward 1000 times its size
      // near the end.
      slight.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1000f, Mathf.Pow(time, 4f));

      time += Time.deltaTime;
      yield return null;
    }

    // Wait for the rumbling to quiet down.
    var vol = rumble.volume;

    // Time is about 1 when this loop starts, so the volume fades linearly from its peak to 0 over
    // about one second.
    while (time > 0f) {
      rumble.volume = vol * time;
      time -= Time.deltaTime;
      yield return null;
    }

    yield return sip();
    yield return new WaitForSeconds(1f);

    SceneManager.LoadScene(1);
  }

}
