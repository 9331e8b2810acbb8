using System;
using UnityEngine;

namespace DebugUtils
{
    public class MonobehaviourEventDebugger : MonoBehaviour
    {
        [Flags]
        public enum EDebugMode
        {
            /// <summary>
            /// GoEnable is 0, and Trigger2DExit is 3, which overlaps GoDisable and Trigger2DEnter
            /// bits, so the combined values and mask tests follow those bits, not distinct flags.
            /// </summary>
            GoEnable = 0,
            GoDisable = 1,
            Trigger2DEnter = 2,
            Trigger2DExit = 3,

            EnableDisable = GoEnable | GoDisable,
            TriggerEnterAndExit = Trigger2DEnter | Trigger2DExit
        }

        public EDebugMode DebugMode = EDebugMode.Trigger2DExit;

        public bool PauseBreak = false;

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            // Enter is also gated on the Trigger2DExit mask, so any mode sharing its bits lets
            // enter through.
            if ((DebugMode & EDebugMode.Trigger2DExit) == 0)
            {
                return;
            }

            if (PauseBreak)
            {
                Debug.Break();
            }
        }

        void OnTriggerExit2D(Collider2D col)
        {
            if ((DebugMode & EDebugMode.Trigger2DExit) == 0)
            {
                return;
            }

            if (PauseBreak)
            {
                Debug.Break();
            }
        }
    }
}
