using UnityEngine;
using PriviRex;

/// <summary>
/// Applies Save.Data to the engine. Field of view, sensitivity and reflection quality go into statics
/// that the player camera and the reflection probes read, so they hold in scenes loaded later.
/// </summary>
public static class ApplySettings {

  public static void All() {
    Volume();
    Framerate();
    Vsync();
    AntiAliasing();
    Resolution();
    FieldOfView();
    Sensitivity();
    ReflectionQuality();
  }

  public static void Volume() {
    AudioListener.volume = Save.Data.volume;
  }

  public static void Framerate() {
    Application.targetFrameRate = OptionsMenu.FRAMERATES[Save.Data.framerate];
  }

  public static void Vsync() {
    QualitySettings.vSyncCount = Save.Data.vsync ? 1 : 0;
  }

  /// <summary>
  /// Dropdown rows: off, 2, 4 and 8 samples.
  /// </summary>
  public static void AntiAliasing() {
    QualitySettings.antiAliasing = Save.Data.antiAliasing == 0 ? 0 : 1 << Save.Data.antiAliasing;
  }

  public static void Resolution() {
    var res = OptionsMenu.RESOLUTIONS[Save.Data.resolution];
    Screen.SetResolution(res.width, res.height, true);
  }

  /// <summary>
  /// The slider's 0 to 1 spans 60 to 100 degrees.
  /// </summary>
  public static void FieldOfView() {
    LookInput.FIELD_OF_VIEW = Mathf.Lerp(60f, 100f, Save.Data.fieldOfView);
  }

  /// <summary>
  /// Squared, so the slider is finer at the low end; the default 0.30151135 gives a speed of 1.
  /// </summary>
  public static void Sensitivity() {
    LookInput.SENSITIVITY = Save.Data.sensitivity * Save.Data.sensitivity * 11f;
  }

  /// <summary>
  /// The slider's 0 to 1 spans probe resolutions of 16 to 512, e.g. 0.2 gives 32.
  /// </summary>
  public static void ReflectionQuality() {
    RealtimeEnvironmentReflections.PROBE_RESOLUTION = 16 << Mathf.RoundToInt(Save.Data.reflectionQuality * 5f);
  }
}
