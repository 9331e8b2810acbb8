using UnityEngine;

namespace Cat.CatCulling
{
    /// <summary>
    /// Hazard moving on the sum of two sines; sine1 and sine2 only lend their settings.
    /// </summary>
    public class SineCombineBehaviour : CullableMonobehaviour
    {
        public SineBehaviour sine1;

        public SineBehaviour sine2;

        Vector3 _origin;

        void Start()
        {
            _origin = transform.localPosition;
        }

        void Update()
        {
            transform.localPosition = _origin + sine1.Offset(Time.time) + sine2.Offset(Time.time);
        }
    }
}
