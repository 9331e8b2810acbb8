/*
 * Pauses the editor through Debug.Break when this object's 2D trigger is entered or exited, if
 * PauseBreak is set and the DebugMode flags select that event.
 */
using System;
using UnityEngine;

namespace DebugUtils
{
    public class MonobehaviourEventDebugger : MonoBehaviour
    {
        /// <summary>
        /// The values are powers of two so modes can combine; EnableDisable and TriggerEnterAndExit
        /// are the OR of their pairs.
        /// </summary>
        [Flags]
        public enum EDebugMode
        {
            GoEnable = 1,
            GoDisable = 2,
            Trigger2DEnter = 4,
            Trigger2DExit = 8,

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
            // Example: TriggerEnterAndExit (12) AND Trigger2DEnter (4) is 4, so the check passes;
            // the default Trigger2DExit (8) gives 0, so the method returns.
            if ((DebugMode & EDebugMode.Trigger2DEnter) == 0)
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
