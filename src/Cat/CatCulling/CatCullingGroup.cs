/*
 * Groups cullable components so they are switched together instead of each one reacting to its own
 * visibility. Awake marks every listed member as managed, and also both sine parts of any
 * SineCombineBehaviour member, so their own visibility callbacks return early. ForceChangeState
 * then toggles all of them, driven by the culling group manager through ActivationRadius. In the
 * editor, OnValidate can rebuild the list from the scene, and OnDrawGizmos shows the radius and
 * the box.
 */
using System.Collections.Generic;
using UnityEngine;
using Cat.LogSystem;

namespace Cat.CatCulling
{
    [System.Serializable]
    public class CatCullingGroup : MonoBehaviour
    {
        public ECullingGroupObjectArea CullingType;

        [Header("Radius to activate the group")]
        public float ActivationRadius;

        [Header("Box to select sine objectcs that should be activated/deactivated")]
        public Vector3 ObjectsArea;

        /// <summary>
        /// Awake and ForceChangeState both skip null entries.
        /// </summary>
        public List<CullableMonobehaviour> Cullables = new List<CullableMonobehaviour>();

        [Header("If you mark any, won't add only SineBehaviour")]
        public bool AnyCullable;

        void Awake()
        {
            for (int i = 0; i < Cullables.Count; i++)
            {
                CullableMonobehaviour cull = Cullables[i];
                if (cull == null)
                    continue;

                cull.ManagedByCullingGroup = true;

                SineCombineBehaviour comb = cull as SineCombineBehaviour;
                if (comb != null)
                {
                    comb.sine1.ManagedByCullingGroup = true;
                    comb.sine2.ManagedByCullingGroup = true;
                }
            }
        }

        public void ForceChangeState(bool enable)
        {
            for (int i = 0; i < Cullables.Count; i++)
            {
                CullableMonobehaviour cullable = Cullables[i];
                if (cullable == null)
                    continue;

                cullable.ForceChangeState(enable);
            }
        }

        /// <summary>
        /// Manual leaves the list untouched. Any other type clears it, and only Box refills it,
        /// with objects whose positions lie in a box of size ObjectsArea centred here. Example:
        /// ObjectsArea (10, 4, 0) accepts x within ±5 and y within ±2, and accepts z only when it
        /// equals this object's z.
        /// </summary>
        protected virtual void OnValidate()
        {
            if (CullingType == ECullingGroupObjectArea.Manual)
            {
                return;
            }

            Cullables.Clear();

            // Without AnyCullable, only SineBehaviour components are candidates.
            CullableMonobehaviour[] candidates = AnyCullable ? FindObjectsOfType<CullableMonobehaviour>() : FindObjectsOfType<SineBehaviour>();

            if(CullingType == ECullingGroupObjectArea.Box)
            {
                Bounds bounds = new Bounds(transform.position, ObjectsArea);

                foreach (CullableMonobehaviour cullable in candidates)
                {
                    if(bounds.Contains(cullable.transform.position))
                    {
                        Cullables.Add(cullable);
                    }
                }
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, ActivationRadius);

            if (CullingType == ECullingGroupObjectArea.Manual)
            {
                return;
            }

            Gizmos.color = Color.white;

            switch(CullingType)
            {
                case ECullingGroupObjectArea.Box:
                    Gizmos.DrawWireCube(transform.position, ObjectsArea);
                    break;

                case ECullingGroupObjectArea.Manual:
                    break;

                default:
                    UnityEngine.Debug.LogError("Unknown CullingActivationType");
                    break;
            }
        }
    }
}
