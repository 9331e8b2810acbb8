/*
 * Turns this component and any Animator on the same object off when its renderer leaves every
 * camera's view, and on again when it returns. A culling group can take this over, and it then
 * applies the same switch through ForceChangeState.
 */
using UnityEngine;
using Cat.LogSystem;

namespace Cat.CatCulling
{
    public class CullableMonobehaviour : MonoBehaviour
    {
        public bool DebugThis;

        public bool ManagedByCullingGroup = false;

        /// <summary>
        /// Cached in Awake; it may be null, and then only this component is toggled.
        /// </summary>
        Animator _anim;

        static readonly CatLog<CullableMonobehaviour> Log = new CatLog<CullableMonobehaviour>();

        protected virtual void Awake()
        {
            _anim = GetComponent<Animator>();
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnBecameVisible()
        {
            if (ManagedByCullingGroup)
                return;

            ChangeState(true);
        }

        protected virtual void OnBecameInvisible()
        {
            if (ManagedByCullingGroup)
                return;

            ChangeState(false);
        }

        public void ForceChangeState(bool enable)
        {
            ChangeState(enable);
        }

        void ChangeState(bool enable)
        {
            enabled = enable;

            if (_anim != null)
            {
                _anim.enabled = enable;
            }
        }
    }
}
