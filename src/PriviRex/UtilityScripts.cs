using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace PriviRex
{
    //Floating point "punning" without advantage of unsafe code path or littleendian dependence
    [StructLayout(LayoutKind.Explicit)]
    public struct BinaryFloat
    {
        /// <summary>
        /// Both fields share offset 0, so writing one reinterprets the bits of the other.
        /// </summary>
        [FieldOffset(0)] public uint binary;
        [FieldOffset(0)] public float value;

        public BinaryFloat(uint bin)
        {
            // A struct constructor must assign every field before it returns. The second write is
            // the one that sticks.
            value = 0;
            binary = bin;
        }

        public BinaryFloat(float val)
        {
            binary = 0;
            value = val;
        }
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct BinaryDouble
    {
        [FieldOffset(0)] public ulong binary;
        [FieldOffset(0)] public double value;

        public BinaryDouble(ulong bin)
        {
            value = 0;
            binary = bin;
        }

        public BinaryDouble(double val)
        {
            binary = 0;
            value = val;
        }
    }

    //Object tells its listed objects to cull themselves when the camera leaves (or enters) the volume
    public class CullingVolume : MonoBehaviour
    {
        [Tooltip("When enabled volume will have opposite effect, culling objects when player is inside volume.")]
        public bool cullInArea;
        /// <summary>
        /// Static, so the interval is shared by all volumes.
        /// </summary>
        public static float CULLING_DELAY = 0.2f;

        [HideInInspector]
        public bool culled;
        public GameObject[] objects;

        private static List<CullingVolume> cvolumes = new List<CullingVolume>();
        private bool hostingCoroutine;

        /// <summary>
        /// All volumes share a single loop. The first one enabled hosts it, and when the host is
        /// disabled it hands hosting to whichever volume is now first in the list.
        /// </summary>
        private void OnEnable()
        {
            cvolumes.Add(this);
            if (cvolumes.Count == 1)
            {
                hostingCoroutine = true;
                StartCoroutine(cull());
            }
        }

        private void OnDisable()
        {
            cvolumes.Remove(this);
            if (hostingCoroutine)
            {
                if (cvolumes.Count != 0)
                {
                    CullingVolume c = cvolumes[0];
                    c.hostingCoroutine = true;
                    c.StartCulling();
                }
                hostingCoroutine = false;
            }
        }

        private void StartCulling() //Start new coroutine on this volume to continue culling
        {
            StartCoroutine(cull());
        }

        private IEnumerator cull()
        {
            while (cvolumes.Count != 0)
            {
                Camera cam = Camera.main;
                if (cam != null)
                {
                    Vector3 p = cam.transform.position;
                    int i, l;
                    for (i = 0, l = cvolumes.Count; i < l; i++)
                    {
                        CullingVolume cv = cvolumes[i];
                        Vector3 v = cv.transform.InverseTransformPoint(p);
                        // The camera is tested in local space. It is inside when every axis is
                        // within 0.5, which is the unit cube scaled by the transform. A true state
                        // means the objects are hidden.
                        bool state = (Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))) < 0.5f) == cv.cullInArea;
                        if (cv.culled != state)
                        {
                            bool invert = !state;
                            GameObject[] o = cv.objects;
                            int j, k;
                            // Each object is set active to the opposite of culled, so entries must
                            // not be null.
                            for (j = 0, k = o.Length; j < k; j++) o[j].SetActive(invert);
                            cv.culled = state;
                        }
                    }
                }

                //Culling volumes don't need to be instant as they are usually for large static meshes
                yield return new WaitForSeconds(CULLING_DELAY);
            }
        }
    }

    //Simple yield to DOTS SpinLock since not in module yet
    public struct FastLock
    {
        /// <summary>
        /// FastLock is a struct, so every copy has its own flag. Callers must always lock through
        /// the same field.
        /// </summary>
        public int locked;

        public void Lock()
        {
            // Spins on a volatile read and only retries the compare-exchange once the flag looks
            // free.
            while (Interlocked.CompareExchange(ref locked, 1, 0) == 1)
            {
                while (Volatile.Read(ref locked) == 1) ;
            }
        }

        public void Lock(int timeout) //Spins, yielding the thread once the countdown has run out
        {
            while (Interlocked.CompareExchange(ref locked, 1, 0) == 1)
            {
                while (Volatile.Read(ref locked) == 1)
                {
                    if (timeout-- < 0)
                    {
                        // Pinned at -1 so repeated decrements cannot wrap past int.MinValue.
                        timeout = -1; //Don't overflow
                        Thread.Sleep(0);
                    }
                }
            }
        }

        public void Unlock()
        {
            Volatile.Write(ref locked, 0);
        }
    }

    //Automatic setting of main audio listener, only enabled ones can be main
    public class MainAudioListener : MonoBehaviour
    {
        public static AudioListener main;
        private bool thisMain;

        /// <summary>
        /// The listener enabled last becomes main. Disabling it clears main only if main still
        /// points here, and it does not restore an earlier listener.
        /// </summary>
        private void OnEnable()
        {
            AudioListener l = GetComponent<AudioListener>();
            if (l != null)
            {
                thisMain = true;
                main = l;
            }
        }

        private void OnDisable()
        {
            if (thisMain)
            {
                thisMain = false;
                if (main == GetComponent<AudioListener>()) main = null;
            }
        }
    }
}
