/*
 * While enabled, spawns a randomly chosen rock prefab each spawnRate seconds, gives it a random
 * size and spin, and destroys it five seconds later. Every frame it also wobbles the rumble pitch
 * and shakes the player's camera around its stored base offset. Disabling puts the camera back on
 * that base offset.
 */
using UnityEngine;

public class FallingRocks : MonoBehaviour {

  public GameObject[] prefabs;
  public float spawnRate = 1f;
  public AudioSource rumbling;

  private float spawnTimer;


  private void OnDisable() {
    if (Player.player != null) {
      Player.player.transform.localPosition = Player.player.cameraBasePos;
    }
  }

  private void Update() {
    spawnTimer += Time.deltaTime;
    if (spawnTimer >= spawnRate) {
      var position = transform.localPosition;
      var spread = transform.lossyScale * 0.5f;
      // The spawn point is offset within half the object's world scale on each axis, so the
      // object's scale sets the spawn area.
      var r = Instantiate(prefabs[Random.Range(0, prefabs.Length)], position + PriviRex.Utility.VectorRandom(-spread, spread), Quaternion.identity);
      r.transform.localScale = Vector3.one * Random.Range(0.4f, 5f);
      r.GetComponent<Rigidbody>().angularVelocity = Random.insideUnitSphere * 3f;
      Destroy(r, 5f);
      // Subtracting keeps the overshoot, so with rate 1 a frame ending at 1.2 leaves 0.2 toward
      // the next rock; at most one rock spawns per frame.
      spawnTimer -= spawnRate;
    }

    float time = Time.time;

    rumbling.pitch = 0.8f + Mathf.Sin(time * 8f) * 0.1f + Mathf.Cos(time * 6.3487f) * 0.1f;
    Player.player.transform.localPosition = Player.player.cameraBasePos + new Vector3(Mathf.Sin(time * 22.89723f), Mathf.Sin(time * 6.8742f), Mathf.Sin(time * 19.8327f)) * 0.04f;
  }

}
