/*
 * Waits for the GameManager, then builds a Unity CullingGroup on its camera with one bounding
 * sphere per listed CatCullingGroup. Each sphere takes that group's position and ActivationRadius
 * as they are at start. Visibility events switch the matching group on or off, and the
 * CullingGroup is released on destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Cat.CatCulling
{
    public class CullingGroupManager : MonoBehaviour
    {
        CullingGroup cg;

        Camera _cameraTarget;

        public List<CatCullingGroup> CatCullingGroups;

        BoundingSphere[] spheres;

        IEnumerator Start()
        {
            while(Singleton<GameManager>.instance == null)
            {
                yield return 0;
            }

            _cameraTarget = Singleton<GameManager>.instance.CameraController.Camera;
            cg = new CullingGroup
            {
                targetCamera = _cameraTarget
            };
            // Spheres are built in list order, so evt.index in StateChangedMethod maps back to the
            // same CatCullingGroup.
            spheres = new BoundingSphere[CatCullingGroups.Count];

            for (int i = 0; i < CatCullingGroups.Count; i++)
            {
                CatCullingGroup item = CatCullingGroups[i];
                spheres[i] = new BoundingSphere(item.transform.position, item.ActivationRadius);
            }

            cg.SetBoundingSpheres(spheres);
            cg.SetBoundingSphereCount(CatCullingGroups.Count);

            cg.onStateChanged = StateChangedMethod;
        }

        void OnDestroy()
        {
            // The callback is cleared before Dispose; if Start never got past its wait, there is no
            // cg to release.
            if (cg == null)
                return;

            cg.onStateChanged = null;
            cg.Dispose();
            cg = null;
        }

        /// <summary>
        /// Entering view forces the group on, and leaving view forces it off.
        /// </summary>
        void StateChangedMethod(CullingGroupEvent evt)
        {
            if (evt.hasBecomeVisible)
            {
                CatCullingGroups[evt.index].ForceChangeState(true);
            }

            if (evt.hasBecomeInvisible)
            {
                CatCullingGroups[evt.index].ForceChangeState(false);
            }
        }
    }
}
