/*
 * Awake finds the ReflectionProbe on the same object and disables this component if
 * render-texture-to-texture copies are unsupported. Update counts frames and copies the probe's
 * texture, rebuilding the cubemap whenever the width changes. OnDestroy frees the cubemap.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace PriviRex
{
    //Copies the reflection probe's realtime RenderTexture into a Cubemap used as the custom environment reflection
    public class RealtimeEnvironmentReflections : MonoBehaviour
    {
        [Tooltip("Delay between copying of reflection probe RenderTexture to CubeMap, lower value is slower.")]
        public int cubemapCopyDelay = 10;
        /// <summary>
        /// The probes' resolution, from the reflection quality setting.
        /// </summary>
        public static int PROBE_RESOLUTION = 128;
        [HideInInspector]
        public Cubemap cubemap;

        private ReflectionProbe probe;
        private int delayCount;

        private void Awake()
        {
            probe = GetComponent<ReflectionProbe>();
            if ((SystemInfo.copyTextureSupport & CopyTextureSupport.RTToTexture) == 0) enabled = false;
        }

        private void OnDestroy()
        {
            if (cubemap != null) Destroy(cubemap);
        }

        private void Update()
        {
            // The probe's resolution is reapplied from the shared static value every frame.
            probe.resolution = PROBE_RESOLUTION;
            RenderTexture rt = probe.realtimeTexture;
            // The post-increment makes the copy happen when the count was already
            // cubemapCopyDelay, so a delay of 10 copies every 11th frame.
            if (rt != null && delayCount++ >= cubemapCopyDelay)
            {
                // A missing cubemap counts as width 0, so the first copy always creates one.
                if ((cubemap == null ? 0 : cubemap.width) != rt.width)
                {
                    if (cubemap != null) Destroy(cubemap);
                    // The format follows the probe's HDR setting, and mipmaps are allocated.
                    cubemap = new Cubemap(rt.width, probe.hdr ? TextureFormat.RGBAHalf : TextureFormat.RGBA32, true);
                    RenderSettings.customReflection = cubemap;
                }

                Graphics.CopyTexture(rt, cubemap);
                delayCount = 0;
            }
        }
    }
}
