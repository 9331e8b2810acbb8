using UnityEngine;

namespace Cat.CatCulling
{
    /// <summary>
    /// Hazard that moves on a sine around its start position while enabled (culling disables it).
    /// </summary>
    public class SineBehaviour : CullableMonobehaviour
    {
        public Vector3 amplitude = Vector3.up;

        [Header("Cycles per second")]
        public float frequency = 0.5f;

        [Header("Phase in cycles")]
        public float phase;

        Vector3 _origin;

        void Start()
        {
            _origin = transform.localPosition;
        }

        void Update()
        {
            transform.localPosition = _origin + Offset(Time.time);
        }

        public Vector3 Offset(float time)
        {
            return amplitude * Mathf.Sin((time * frequency + phase) * 2f * Mathf.PI);
        }
    }
}
