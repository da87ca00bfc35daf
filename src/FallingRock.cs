/*
 * Takes one point of player health when a body tagged Player collides with this rock.
 */
using UnityEngine;

public class FallingRock : MonoBehaviour {

  private void OnCollisionEnter(Collision c) {
    if (c.gameObject.CompareTag("Player")) {
      Player.player.Damage(1);
      Destroy(this);
    }
  }

}
