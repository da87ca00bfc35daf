/*
 * Measures the average color of what the view camera sees and steers a URP ColorAdjustments color
 * filter toward a target brightness and color. Awake sets up a hidden copy of the view camera, a
 * volume and profile, and the capture buffers. Every frameDelay frames, Update renders into a
 * small offscreen texture and reads it back, either asynchronously or with ReadPixels. It then
 * turns the mean color into a per-channel filter and fades the applied filter toward it.
 * UpdateFrameSize owns the render texture and readback buffers, and it must finish any pending
 * readback before freeing them.
 */
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.XR;

namespace PriviRex
{
    public class AutoExposure : MonoBehaviour
    {
        [Space(10)]
        [Tooltip("Number of pixels in height frame for exposure measurements, larger is slower but more accurate. Width is automatically calculated by screen aspect.")]
        public int frameHeight = 64;
        [Tooltip("Delay in frames between exposure measurements, lower value is slower.")]
        public int frameDelay = 10;
        [Tooltip("Smoothness of running average between exposure measurements, lower values are smoother where 1 is no smoothness/averaging.")]
        [Range(0.000001f, 1f)]
        public float smoothness = 0.1f;

        [Space(10)]
        [Tooltip("When 1 only color balancing is applied, at 0 only auto exposure is applied, values between cause a mix.")]
        [Range(0f, 1f)]
        public float colorBalancing = 0.5f;
        [Tooltip("Target brightness, auto exposure will attempt to match this.")]
        public float brightness = 0.5f;
        [Tooltip("Target color, color balancing will attempt to match this.")]
        [ColorUsage(false, true)]
        public Color color = new Color(0.5f, 0.5f, 0.5f);
        [Tooltip("Maximum limit of exposure scaling.")]
        public float maxExposure = Mathf.Infinity;
        [Tooltip("Minimum limit of exposure scaling.")]
        public float minExposure;

        [Space(10)]
        [Tooltip("Weight of RGB in exposure/luminance calculation, ideally should be normalized and add up to 1.")]
        public Color exposureContribution = new Color(0.21f, 0.72f, 0.07f);

        [Tooltip("Post processing volume where the exposure color adjustment will be applied, if null a global volume is automatically created.")]
        public Volume exposureVolume;
        [Tooltip("Camera view where exposure is measured from, defaults to main camera.")]
        public Camera viewCamera;

        [HideInInspector]
        public bool isSupported;

        /// <summary>
        /// These flags are set when SetExposureVolume had to create the volume or profile, so
        /// OnDestroy destroys only objects this component made.
        /// </summary>
        private bool createdVolume;
        private bool createdProfile;
        private bool asyncSupported;
        private bool floatSupported;
        private VolumeProfile vprofile;
        private ColorAdjustments colorAdjust;
        /// <summary>
        /// The applied filter fades from lastFilter to nextFilter over frameDelay frames. Both
        /// start at white, which leaves colors unchanged.
        /// </summary>
        private Color lastFilter = Color.white;
        private Color nextFilter = Color.white;
        /// <summary>
        /// A reusable holder for the newly computed per-channel target before it is blended into
        /// nextFilter.
        /// </summary>
        private Color colorBuf = Color.white;
        private GameObject camObject;
        private Camera cam;
        private Transform camT;
        private Transform viewCamT;
        /// <summary>
        /// This counts frames since the last render. It is reset to 0 only after a readback has
        /// been processed.
        /// </summary>
        private int readFrameDelay;
        private Texture2D readTexture;
        private Rect readRect;
        private RenderTexture renderTexture;
        private AsyncGPUReadbackRequest asyncRequest;
        private NativeArray<float> floatBuffer;
        private NativeArray<ushort> halfBuffer;

        //Very temporary camera to capture the rendertexture
        private void Awake()
        {
            // floatSupported is only checked when async readback exists. Otherwise it stays false,
            // so the ReadPixels path always uses the half format.
            if (asyncSupported = SystemInfo.supportsAsyncGPUReadback) floatSupported = SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBFloat);
            // && binds tighter than ||, so the component is supported when async float readback is
            // available or when half-float render textures are.
            isSupported = asyncSupported && floatSupported || SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf);
            if (isSupported)
            {
                if (viewCamera == null) viewCamera = Camera.main;
                viewCamT = viewCamera.transform;
                camObject = new GameObject("URPAutoExposure");
                // The capture camera sits on an inactive object, so it never renders by itself and
                // draws only when Update calls Render.
                camObject.SetActive(false);
                cam = camObject.AddComponent<Camera>();
                camT = cam.transform;
                SetExposureVolume(exposureVolume);
                UpdateFrameSize();
            }
        }

        private void OnDestroy()
        {
            if (isSupported)
            {
                // Buffers exist only on the async path. A pending request may still be writing
                // into them, so it is driven to completion before they are disposed.
                if (floatBuffer.IsCreated || halfBuffer.IsCreated)
                {
                    //Sometimes a buffer is disposed before it's done being used in async readback, this prevents that
                    while (!asyncRequest.done) asyncRequest.Update();

                    if (floatSupported) floatBuffer.Dispose();
                    else halfBuffer.Dispose();
                }

                Destroy(renderTexture);
                Destroy(readTexture);
                Destroy(camObject);
                if (createdVolume) Destroy(exposureVolume);
                if (createdProfile) Destroy(vprofile);
            }
        }

        public void UpdateFrameSize()
        {
            float ar;
            // Example: a full-viewport camera on a 1920x1080 screen gives ar of about 1.777; with
            // frameHeight 64 the width becomes 113. Max keeps the width at least 1.
            if (XRSettings.enabled) ar = XRSettings.eyeTextureWidth / (float)XRSettings.eyeTextureHeight;
            else ar = viewCamera.rect.width / viewCamera.rect.height * (Screen.width / (float)Screen.height);
            int width = Mathf.Max(1, (int)(ar * frameHeight));

            if (renderTexture != null)
            {
                Destroy(renderTexture);
                Destroy(readTexture);
            }
            renderTexture = new RenderTexture(width, frameHeight, 24, floatSupported ? RenderTextureFormat.ARGBFloat : RenderTextureFormat.ARGBHalf);
            cam.targetTexture = renderTexture;
            if (asyncSupported)
            {
                if (floatBuffer.IsCreated || halfBuffer.IsCreated)
                {
                    //Sometimes a buffer is disposed before it's done being used in async readback, this prevents that
                    while (!asyncRequest.done) asyncRequest.Update();

                    if (floatSupported) floatBuffer.Dispose();
                    else halfBuffer.Dispose();
                }

                // Four values are stored per pixel, matching the RGBA layout the readback writes;
                // Update skips the fourth value.
                if (floatSupported) floatBuffer = new NativeArray<float>(width * frameHeight * 4, Allocator.Persistent);
                else halfBuffer = new NativeArray<ushort>(width * frameHeight * 4, Allocator.Persistent);
            }
            else
            {
                readRect = new Rect(0, 0, width, frameHeight);
                // This texture is always RGBAHalf, which is why Update reads its raw data as
                // 16-bit halves.
                readTexture = new Texture2D(width, frameHeight, TextureFormat.RGBAHalf, false);
            }
        }

        /// <summary>
        /// Hooks the component to a volume. If none is given, it creates a global volume with
        /// priority 10 on this object. It adds a profile if the volume has none, and reuses or adds
        /// a ColorAdjustments override that Update writes to.
        /// </summary>
        public void SetExposureVolume(Volume v)
        {
            exposureVolume = v;
            if (exposureVolume == null)
            {
                exposureVolume = gameObject.AddComponent<Volume>();
                exposureVolume.isGlobal = true;
                exposureVolume.priority = 10;
                createdVolume = true;
            }
            vprofile = exposureVolume.sharedProfile;
            if (vprofile == null)
            {
                vprofile = ScriptableObject.CreateInstance<VolumeProfile>();
                exposureVolume.sharedProfile = vprofile;
                createdProfile = true;
            }
            if (!vprofile.TryGet(out colorAdjust)) colorAdjust = vprofile.Add<ColorAdjustments>();
        }

        private void Update()
        {
            // Color.Lerp clamps t. While a late readback is awaited, the counter passes frameDelay
            // and the filter holds at nextFilter.
            colorAdjust.colorFilter.Override(Color.Lerp(lastFilter, nextFilter, readFrameDelay / (float)frameDelay));

            // The post-increment means the render happens on the frame the counter is 0, and the
            // counter then reads 1.
            if (readFrameDelay++ == 0)
            {
                cam.clearFlags = viewCamera.clearFlags;
                cam.backgroundColor = viewCamera.backgroundColor;
                cam.cullingMask = viewCamera.cullingMask;
                cam.nearClipPlane = viewCamera.nearClipPlane;
                cam.farClipPlane = viewCamera.farClipPlane;
                cam.orthographic = viewCamera.orthographic;
                cam.orthographicSize = viewCamera.orthographicSize;
                cam.fieldOfView = viewCamera.fieldOfView;
                // camObject has no parent, so these local values equal the world pose copied from
                // the view camera.
                camT.localPosition = viewCamT.position;
                camT.localRotation = viewCamT.rotation;
                cam.Render();
                if (asyncSupported)
                {
                    // The request is queued right after the render, and its result is used once
                    // the counter reaches frameDelay.
                    asyncRequest = floatSupported ? AsyncGPUReadback.RequestIntoNativeArray(ref floatBuffer, renderTexture) : AsyncGPUReadback.RequestIntoNativeArray(ref halfBuffer, renderTexture);
                }
            }

            // If the async request is not done yet, valid stays false, the counter keeps rising
            // and the check repeats next frame.
            if (readFrameDelay >= frameDelay)
            {
                bool valid = false;
                // The buffer holds four values per pixel. Each loop adds R, G and B and steps past
                // the fourth value.
                int fpix = renderTexture.width * renderTexture.height, bufferIndex = 0;
                float readMeanR = 0f, readMeanG = 0f, readMeanB = 0f;
                if (asyncSupported)
                {
                    if (asyncRequest.done)
                    {
                        if (floatSupported) for (int i = 0; i < fpix; i++)
                        {
                            readMeanR += floatBuffer[bufferIndex++];
                            readMeanG += floatBuffer[bufferIndex++];
                            readMeanB += floatBuffer[bufferIndex++];
                            bufferIndex++;
                        }
                        else for (int i = 0; i < fpix; i++)
                        {
                            readMeanR += Mathf.HalfToFloat(halfBuffer[bufferIndex++]);
                            readMeanG += Mathf.HalfToFloat(halfBuffer[bufferIndex++]);
                            readMeanB += Mathf.HalfToFloat(halfBuffer[bufferIndex++]);
                            bufferIndex++;
                        }
                        valid = true;
                    }
                }
                else
                {
                    // This fallback reads synchronously: it copies the active render texture into
                    // readTexture on the CPU.
                    RenderTexture.active = renderTexture;
                    readTexture.ReadPixels(readRect, 0, 0);
                    NativeArray<ushort> halfArray = readTexture.GetRawTextureData<ushort>();
                    for (int i = 0; i < fpix; i++)
                    {
                        readMeanR += Mathf.HalfToFloat(halfArray[bufferIndex++]);
                        readMeanG += Mathf.HalfToFloat(halfArray[bufferIndex++]);
                        readMeanB += Mathf.HalfToFloat(halfArray[bufferIndex++]);
                        bufferIndex++;
                    }
                    valid = true;
                }

                if (valid)
                {
                    float meanFactor = 1f / fpix;
                    readMeanR *= meanFactor;
                    readMeanG *= meanFactor;
                    readMeanB *= meanFactor;
                    // The mean is raised to the power 1/2.2, so a linear mean of 0.2 becomes about
                    // 0.48.
                    if (QualitySettings.activeColorSpace == ColorSpace.Linear) //Reverse gamma for mean to better match lighting
                    {
                        readMeanR = Mathf.Pow(readMeanR, 0.45454545454545453f);
                        readMeanG = Mathf.Pow(readMeanG, 0.45454545454545453f);
                        readMeanB = Mathf.Pow(readMeanB, 0.45454545454545453f);
                    }
                    // The Max guards against a black frame. Example: brightness 0.5 over a
                    // luminance of 0.25 gives an overall factor of 2.
                    float overallFilter = brightness / Mathf.Max(1e-6f, readMeanR * exposureContribution.r + readMeanG * exposureContribution.g + readMeanB * exposureContribution.b);
                    // Each channel blends the overall factor with that channel's own ratio to its
                    // target. Example: factor 2, color.r 0.5 over a mean of 0.5 gives 1, and
                    // colorBalancing 0.5 yields 1.5 before clamping.
                    colorBuf.r = Mathf.Clamp(Mathf.Lerp(overallFilter, color.r / Mathf.Max(1e-6f, readMeanR), colorBalancing), minExposure, maxExposure);
                    colorBuf.g = Mathf.Clamp(Mathf.Lerp(overallFilter, color.g / Mathf.Max(1e-6f, readMeanG), colorBalancing), minExposure, maxExposure);
                    colorBuf.b = Mathf.Clamp(Mathf.Lerp(overallFilter, color.b / Mathf.Max(1e-6f, readMeanB), colorBalancing), minExposure, maxExposure);

                    // The old target becomes the fade start. Resetting the counter restarts both
                    // the fade in the next Update and the render cycle.
                    lastFilter = nextFilter;
                    nextFilter = Color.Lerp(lastFilter, colorBuf, smoothness);
                    readFrameDelay = 0;
                }
            }
        }
    }
}
