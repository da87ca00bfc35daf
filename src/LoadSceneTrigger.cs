/*
 * When a Player-tagged collider enters this trigger, loads sceneName if it is non-empty, otherwise
 * the build index sceneId.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneTrigger: MonoBehaviour
{
public int sceneId;
public string sceneName;

private void OnTriggerEnter(Collider c) {
if (c.CompareTag("Player")) {
if (sceneName.Length == 0) {
SceneManager.LoadScene(sceneId);
} else {
SceneManager.LoadScene(sceneName);
}
}
}
}
