using UnityEngine;

namespace VALBEZA.Utils
{
    public static class VectorExtensions
    {
        /// <summary>
        /// The vector flattened onto the pitch plane.
        /// </summary>
        public static Vector3 RemoveYComponent(this Vector3 vector)
        {
            return new Vector3(vector.x, 0f, vector.z);
        }
    }
}
