/*
 * Main menu. It switches between title, menu and options panels and starts a new game, loads the
 * save or opens credits. A new game clears saves and starts with no slot; loading flags a respawn
 * from the save in slot 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
public GameObject options;
public GameObject mainMenu;
public GameObject title;

public GameObject loadBtn;
public Text playTxt;
public Selectable firstSelected;

void Awake() {
options.SetActive(false);
}

void OnEnable() {
firstSelected.Select();
firstSelected.OnSelect(null);
}

/// <summary>
/// When saves exist, the play button is relabeled and the load button shown.
/// </summary>
void Start() {
if (Save.Data.saves.Count != 0) {
playTxt.text = "new";
loadBtn.SetActive(true);
}
}

/// <summary>
/// Clears saves in memory and sets loadedSave to -1, so the first Player.SavePoint creates a fresh
/// slot.
/// </summary>
public void OnPlayClick() {
if (Save.Data.saves.Count > 0) {
Save.Data.saves.Clear();
}
Player.loadedSave = -1;
SceneManager.LoadScene(4);
}

/// <summary>
/// Always loads slot 0; respawning makes Player.Awake restore position, view and health from it.
/// </summary>
public void OnLoadClick() {
Player.respawning = true;
Player.loadedSave = 0;
SceneManager.LoadScene(Save.Data.saves[0].scene);
}

public void OnCreditsClick() {
SceneManager.LoadScene(5);
}

public void OnOptionsClick() {
title.SetActive(false);
mainMenu.SetActive(false);
options.SetActive(true);
}

public void OnOptionsBack() {
options.SetActive(false);
title.SetActive(true);
mainMenu.SetActive(true);
}

public void OnQuitClick() {
Application.Quit();
}
}
