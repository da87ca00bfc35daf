using UnityEngine;

namespace PriviRex
{
    public static class Utility
    {
        /// <summary>
        /// Each axis random between min's and max's.
        /// </summary>
        public static Vector3 VectorRandom(Vector3 min, Vector3 max)
        {
            return new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
        }
    }
}
