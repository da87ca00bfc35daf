/*
 * Options panel. On first Awake in a run it builds deduplicated resolution and framerate lists,
 * loads settings from file or fills defaults, applies them all and sets Save.Initialized. Each
 * control handler writes its value into Save.Data and reapplies only that setting, and closing the
 * panel writes the file.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
/// <summary>
/// Holds one entry per distinct width and height, in the order Screen.resolutions lists them;
/// Save.Data.resolution indexes this list.
/// </summary>
public static List<Resolution> RESOLUTIONS = new List<Resolution>();
/// <summary>
/// Index 0 is shown as Maximum; later entries are shown as their numbers, so Save.Data.framerate is
/// an index into this array.
/// </summary>
public static readonly int[] FRAMERATES = new int[]{
-1, 15, 24, 30, 50, 60, 72, 120, 240, 300, 500
};
public Dropdown resolution, framerate, antiAliasing;
public Toggle vsync;
public Slider volume, fieldOfView, reflections, sensitivity;
public Selectable firstSelected;

void Awake() {
Resolution[] resolutions = Screen.resolutions;
RESOLUTIONS.Clear();

// Keeps a resolution only if no earlier entry has the same size, so modes differing only in
// refresh rate add a single entry. The inner loop reaches i only when no match is found.
for (int i = 0; i < resolutions.Length; i++) {
int width = resolutions[i].width;
int height = resolutions[i].height;

int j;
for (j = 0; j < i; j++) {
if (resolutions[j].width == width && resolutions[j].height == height) {
break;
}
}
if (j >= i) {
RESOLUTIONS.Add(resolutions[i]);
resolution.options.Add(new Dropdown.OptionData(width + "x" + height));
}
}

framerate.options.Add(new Dropdown.OptionData("Maximum"));

for (int i = 1; i < FRAMERATES.Length; i++) {
framerate.options.Add(new Dropdown.OptionData(FRAMERATES[i] + ""));
}

// Initialized is static, so later menu instances skip loading and defaults.
if (!Save.Initialized) {
if (!Save.LoadFromFile()) {
Save.Data.framerate = 0;

Resolution res = Screen.currentResolution;
int i = 0;
for (; i < RESOLUTIONS.Count; i++) {
if (RESOLUTIONS[i].width == res.width && RESOLUTIONS[i].height == res.height) {
break;
}
}

// If the current screen size is not listed, i equals Count and is clamped to the last entry; with
// an empty list this gives -1.
Save.Data.resolution = Mathf.Min(RESOLUTIONS.Count - 1, i);
Save.Data.vsync = true;
Save.Data.fieldOfView = 0.4f;
Save.Data.reflectionQuality = 0.2f;
Save.Data.antiAliasing = 2;
Save.Data.volume = 1f;
Save.Data.sensitivity = 0.30151135f;
} else {
// A saved index past the end of the current list is clamped to its last entry.
Save.Data.resolution = Mathf.Min(RESOLUTIONS.Count - 1, Save.Data.resolution);
}

ApplySettings.All();
Save.Initialized = true;
}
}

/// <summary>
/// Copies saved values into the controls before selecting the first one.
/// </summary>
void OnEnable() {
resolution.value = Save.Data.resolution;
framerate.value = Save.Data.framerate;
antiAliasing.value = Save.Data.antiAliasing;
volume.value = Save.Data.volume;
vsync.isOn = Save.Data.vsync;
fieldOfView.value = Save.Data.fieldOfView;
reflections.value = Save.Data.reflectionQuality;
sensitivity.value = Save.Data.sensitivity;

firstSelected.Select();
firstSelected.OnSelect(null);
}

/// <summary>
/// Closing the panel persists any changes made through the handlers.
/// </summary>
void OnDisable() {
Save.SaveToFile();
}

public void OnSensitivityChanged(float v) {
Save.Data.sensitivity = v;
ApplySettings.Sensitivity();
}

public void OnVolumeChanged(float v) {
Save.Data.volume = v;
ApplySettings.Volume();
}

public void OnAntiAliasingChanged(int id) {
Save.Data.antiAliasing = id;
ApplySettings.AntiAliasing();
}

public void OnFramerateChanged(int id) {
Save.Data.framerate = id;
ApplySettings.Framerate();
}

public void OnResolutionChanged(int id) {
Save.Data.resolution = id;
ApplySettings.Resolution();
}

public void OnVsyncChanged(bool vsync) {
Save.Data.vsync = vsync;
ApplySettings.Vsync();
}

public void OnReflectionsChanged(float v) {
Save.Data.reflectionQuality = v;
ApplySettings.ReflectionQuality();
}

public void OnFieldOfViewChanged(float v) {
Save.Data.fieldOfView = v;
ApplySettings.FieldOfView();
}
}
