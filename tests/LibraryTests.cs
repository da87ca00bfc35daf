/*
 * Plays the level, or builds objects by hand, and checks what single components leave in engine
 * state: the exposure filter, the reflection cubemap, culling volumes and the main audio listener.
 * It also checks the lock, the byte serializers and the on-screen controls outside any scene.
 * Engine statics that a test changes, such as SystemInfo, are put back in a finally block, because
 * the assembly runs tests one at a time on shared statics.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PriviRex;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// Three of the four flag pairs run: async readback with and without the float format, and the
    /// path without async readback or float textures.
    /// </summary>
    [Theory]
    [InlineData(true, true)]
    [InlineData(true, false)]
    [InlineData(false, false)]
    public void AutoExposureDrivesTheColorFilterOnEachReadPath(bool async, bool floats)
    {
        SystemInfo.supportsAsyncGPUReadback = async;
        // Taking ARGBFloat out of the supported formats makes the run read the level without a
        // float render target.
        if (!floats) SystemInfo.renderTextureFormats.Remove(RenderTextureFormat.ARGBFloat);
        try
        {
            Play.Level().Wait(10f);
            // The filter is read only after ten seconds of game time. Expected green is 0.5 /
            // 0.25^(1/2.2) ≈ 0.5 / 0.533 ≈ 0.938, compared to three decimals.
            Play.Find<AutoExposure>().exposureVolume.sharedProfile.TryGet(out ColorAdjustments color);
            // Brightness 0.5 over the gamma-corrected luminance of the level's grey sky.
            Assert.Equal(0.5f / Mathf.Pow(0.25f, 1f / 2.2f), color.colorFilter.value.g, 3);
        }
        finally
        {
            // Put back even when the assertion fails, so later tests see async readback and the
            // float format again.
            SystemInfo.supportsAsyncGPUReadback = true;
            SystemInfo.renderTextureFormats.Add(RenderTextureFormat.ARGBFloat);
        }
    }

    [Fact]
    public void ReflectionCubemapFollowsTheProbeAndIsRebuiltOnASizeChange()
    {
        var host = Play.Level();
        var reflections = Play.Find<RealtimeEnvironmentReflections>();
        host.Wait(0.3f);
        var first = reflections.cubemap;
        // The tuple checks two things at once: the cubemap is 32 wide, and it is the one set as
        // the scene's custom reflection.
        Assert.Equal((32, first), (first.width, RenderSettings.customReflection));
        // A quality of 0.4 is expected to give a 64-wide cubemap, still registered as the custom
        // reflection.
        Save.Data.reflectionQuality = 0.4f;
        ApplySettings.ReflectionQuality();
        host.Wait(0.3f);
        Assert.Equal((64, reflections.cubemap), (reflections.cubemap.width, RenderSettings.customReflection));
    }

    [Fact]
    public void CullingVolumeShowsItsObjectsOnlyWithTheCameraInside()
    {
        // The ruin starts hidden. Walking backward for 2.2 seconds brings the camera inside the
        // volume, and it shows after 0.3 seconds.
        var host = Play.Level();
        host.Run("wait 0.3");
        var ruin = Play.Find<CullingVolume>().objects[0];
        Assert.False(ruin.activeSelf);
        host.Walk(-1, 2.2f);
        host.Run("wait 0.3");
        Assert.True(ruin.activeSelf);
    }

    [Fact]
    public void CullingVolumeInAreaModeAndTheLoopHandedOverWhenTheHostGoes()
    {
        var host = Play.Level();
        var first = Play.Find<CullingVolume>();
        // The object stays inactive while the volume is added and set up, so cullInArea and its
        // objects are in place when it is activated.
        var inside = new GameObject("inside");
        inside.SetActive(false);
        var second = inside.AddComponent<CullingVolume>();
        second.cullInArea = true;
        second.objects = new[] { new GameObject("near") };
        inside.transform.localScale = Vector3.one * 4f;
        inside.SetActive(true);
        // Deactivating the level's volume leaves the new one as the only active volume. The
        // assertion expects it still hides its object while the camera is outside its 4-unit box.
        first.gameObject.SetActive(false);
        host.Run("wait 0.3");
        Assert.False(second.objects[0].activeSelf);
    }

    [Fact]
    public void MainListenerIsTheCameraAndOcclusionMufflesTheBrookBehindTheWall()
    {
        var host = Play.Level();
        Assert.Same(Player.player.GetComponent<AudioListener>(), MainAudioListener.main);
        var brook = Play.Find<AudioSource>("brook");
        // At the start, the brook plays at 0.3 behind the wall. Moving the body to z 8 clears the
        // line, and after 0.1 seconds it plays at full volume.
        Assert.Equal(0.3f, brook.volume, 3);
        Player.player.rbody.transform.localPosition = new Vector3(0f, 1f, 8f);
        host.Run("wait 0.1");
        Assert.Equal(1f, brook.volume);
        // Disabling the listener component is expected to clear the static main reference at once,
        // with no frame in between.
        Player.player.GetComponent<MainAudioListener>().enabled = false;
        Assert.Null(MainAudioListener.main);
    }

    /// <summary>
    /// Static, so all four Parallel.For workers share one lock and one counter.
    /// </summary>
    static FastLock shared;
    static int count;

    [Fact]
    public void FastLockKeepsThreadsOutOfEachOther()
    {
        count = 0;
        Parallel.For(0, 4, t =>
        {
            for (int i = 0; i < 20000; i++)
            {
                // Even workers use the plain Lock and odd ones the overload with an argument, so
                // both paths contend. count++ is not atomic, so any overlap would lose increments
                // and leave fewer than 4 × 20000 = 80000.
                if (t % 2 == 0) shared.Lock(); else shared.Lock(100);
                count++;
                shared.Unlock();
            }
        });
        Assert.Equal(80000, count);
    }

    [Fact]
    public void SerializeAndDeserializeRoundTripEachWidth()
    {
        // The offsets 1, 3, 7, 15 and 19 pack short (2 bytes), int (4), long (8), float (4) and
        // double (8) end to end, ending at byte 26 inside the 32-byte buffer.
        var b = new byte[32];
        Serialize.Short(-2, b, 1);
        Serialize.Int(int.MinValue + 7, b, 3);
        Serialize.Long(-1234567890123L, b, 7);
        Serialize.Float(-1.5f, b, 15);
        Serialize.Double(-Math.PI, b, 19);
        // -2 as a short is 0xFFFE. Little-endian machines must hold FE FF and others FF FE, so the
        // serializer writes the platform's byte order.
        Assert.Equal(BitConverter.IsLittleEndian ? new byte[] { 0xFE, 0xFF } : new byte[] { 0xFF, 0xFE }, b.Skip(1).Take(2));
        Assert.Equal((-2, int.MinValue + 7, -1234567890123L, -1.5f, -Math.PI),
            (Deserialize.Short(b, 1), Deserialize.Int(b, 3), Deserialize.Long(b, 7), Deserialize.Float(b, 15), Deserialize.Double(b, 19)));
    }

    [Fact]
    public void OnScreenButtonAndStickKeepTheirControlPath()
    {
        var go = new GameObject("touch");
        var button = go.AddComponent<VirtualButton>();
        var stick = go.AddComponent<VirtualJoystick>();
        button.controlPath = "<Keyboard>/e";
        stick.controlPath = "<Gamepad>/leftStick";
        Assert.Equal(("<Keyboard>/e", "<Gamepad>/leftStick"), (button.controlPath, stick.controlPath));
    }
}
