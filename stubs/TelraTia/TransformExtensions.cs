// Stand-in for the TelraTia framework's Transform extensions: setting the world (lossy) scale of a transform.
using UnityEngine;

namespace TelraTia.Extensions
{
    public static class TransformExtensions
    {
        /// <summary>Sets the local scale so that the world scale becomes <paramref name="lossyScale"/> (parent rotation ignored).</summary>
        public static void SetLossyScale(this Transform transform, Vector3 lossyScale)
        {
            Vector3 parentScale = transform.parent != null ? transform.parent.lossyScale : Vector3.one;
            transform.localScale = new Vector3(Divide(lossyScale.x, parentScale.x), Divide(lossyScale.y, parentScale.y), Divide(lossyScale.z, parentScale.z));
        }

        private static float Divide(float value, float by)
        {
            return by != 0f ? value / by : value;
        }
    }
}
