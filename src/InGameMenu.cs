/*
 * Pause menu. Enabling it selects the first control, shows the time since the last save, disables
 * mouse look and sets timeScale to 0. Disabling restores the submenus, look and normal time. Other
 * handlers switch between menu and options or leave the scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InGameMenu : MonoBehaviour
{
public GameObject options;
public GameObject menu;
public Selectable firstSelected;
public Text lastSave;

void Awake() {
options.SetActive(false);
}

void OnEnable() {
firstSelected.Select();
firstSelected.OnSelect(null);

// A lastSaveTime of -1 shows 0. Otherwise elapsed ticks become whole seconds; 125 seconds reads as
// 2 minutes and 5 seconds.
long lastSaveTimeDelta = Save.lastSaveTime == -1 ? 0 : (DateTime.Now.Ticks - Save.lastSaveTime) / TimeSpan.TicksPerSecond;

lastSave.text = "Paused\nLast save " + lastSaveTimeDelta / 60 + " minutes and " + lastSaveTimeDelta % 60 + " seconds ago.";

if (Player.player != null) {
Player.player.look.enabled = false;
}

Time.timeScale = 0f;
}

void OnDisable() {
options.SetActive(false);
menu.SetActive(true);
if (Player.player != null) {
Player.player.look.enabled = true;
}
Time.timeScale = 1f;
}

/// <summary>
/// Without a save slot (loadedSave below 0) it reloads the current scene; otherwise it flags a
/// respawn so Player.Awake restores the saved position in the saved scene.
/// </summary>
public void OnUnstuckClick() {
if (Player.loadedSave < 0) {
SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
return;
}
Player.respawning = true;
SceneManager.LoadScene(Save.Data.saves[Player.loadedSave].scene);
}

public void OnResumeClick() {
// Clicked while the menu is active, this hides it, which runs OnDisable and unpauses.
gameObject.SetActive(!gameObject.activeSelf);
}

public void OnOptionsClick() {
menu.SetActive(false);
options.SetActive(true);
}

public void OnOptionsBack() {
options.SetActive(false);
menu.SetActive(true);
firstSelected.Select();
firstSelected.OnSelect(null);
}

public void OnQuitClick() {
SceneManager.LoadScene(0);
}
}
