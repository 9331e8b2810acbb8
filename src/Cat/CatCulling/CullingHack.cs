/*
 * Once the GameManager exists and no level is loading, sets the camera's orthographic size to
 * 1000, a view 2000 units tall, and deactivates its own GameObject. A second coroutine waits until
 * that size is in place and no slides are showing, then waits 0.1 s and restores the saved size.
 * It then waits until the size is no larger, waits another 0.1 s, hides the black curtain and
 * unpauses the game. _forceCulling keeps the force and restore steps paired.
 */
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using Cat.LogSystem;

namespace Cat.CatCulling
{
    public class CullingHack : CullableMonobehaviour
    {
        private static readonly CatLog<CullingHack> Log = new CatLog<CullingHack>();

        bool _forceCulling;

        const float TargetMaxOrtho = 1000f;

        /// <summary>
        /// Stays float.MinValue until ForceCullingHack saves the real size.
        /// </summary>
        float _originalOrthoSize = float.MinValue;

        protected override void Awake()
        {
            base.Awake();
            // Timing coroutines are not stopped when this GameObject is deactivated, and
            // ForceCullingHack relies on that.
            Timing.RunCoroutine(WaitInfo());
        }

        IEnumerator<float> WaitInfo()
        {
            // LevelManager is checked only once the GameManager exists.
            while (Singleton<GameManager>.instance == null || Singleton<LevelManager>.instance.isLoadingLevel)
            {
                yield return 0;

            }

            ForceCullingHack();
        }

        void ForceCullingHack()
        {
            if (_forceCulling)
            {
                Log.Error("Some method doing wrong. Calling ForceCullingHack twice. See this stack and fixit. Will abort.");
                return;
            }

            _forceCulling = true;

            _originalOrthoSize = Singleton<GameManager>.instance.CameraController.GetCameraOrthoSize();

            Singleton<GameManager>.instance.CameraController.SetCameraOrthoSize(TargetMaxOrtho);

            Timing.RunCoroutine(WaitAndRestoreCullingHack());

            gameObject.SetActive(false);
        }

        IEnumerator<float> WaitAndRestoreCullingHack()
        {
            while (Singleton<GameManager>.instance.CameraController.GetCameraOrthoSize() < TargetMaxOrtho
            || Singleton<GameManager>.instance.UIManager.isShowingSlides)
            {
                yield return 0;
            }

            yield return Timing.WaitForSeconds(0.1f);

            if (Singleton<GameManager>.instance)
            {
                Singleton<GameManager>.instance.CameraController.SetCameraOrthoSize(_originalOrthoSize);
                while (Singleton<GameManager>.instance.CameraController.GetCameraOrthoSize() > _originalOrthoSize)
                {
                    yield return 0;
                }

                yield return Timing.WaitForSeconds(0.1f);

                RestoreCullingHack();
            }
        }

        void RestoreCullingHack()
        {
            if (!_forceCulling)
            {
                Log.Error("Some method doing wrong. Calling RestoreCullingHack before calling ForceCullingHack. See this stack and fixit. Will abort.");
                return;
            }

            _forceCulling = false;

            
            Singleton<GameManager>.instance.UIManager.HideBlackCourtain(0f);

            
            Singleton<GameManager>.instance.UnpauseGame(true);

        }
    }
}
