/*
 * Attribute for serialized fields that holds a fixed float minimum, set once at construction.
 */
using UnityEngine;

namespace Moments
{
    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;

        public MinAttribute(float min)
        {
            this.min = min;
        }
    }
}
