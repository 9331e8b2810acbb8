/*
 * Value types that carry per-frame animation and input state. The two animation structs push their
 * fields into an Animator, comparing each with a previous state so a parameter is set only when it
 * changed, or setting all of them when forced. The input struct keeps the held state of right and
 * left plus one-frame pressed and released edges, which ResetWas clears.
 */
using UnityEngine;

namespace Necro
{
    public struct PlayerAnimationState
    {
        public bool Grounded;
        public float Walk;
        public float yVelocity;
        public bool Jetpacking;

        public void ForceUpdateAnim(Animator anim)
        {
            // Passes itself as the previous state; with force set the comparisons do not matter.
            UpdateAnimator(true, anim, this);
        }

        public void UpdateAnimator(Animator anim, PlayerAnimationState lastAnimState)
        {
            UpdateAnimator(false, anim, lastAnimState);
        }

        /// <summary>
        /// Floats are compared exactly, so any change in Walk or yVelocity, however small, leads to
        /// a SetFloat. The parameter names must exist in the Animator controller.
        /// </summary>
        private void UpdateAnimator(bool force, Animator anim, PlayerAnimationState lastAnimState)
        {
            if (force || Grounded != lastAnimState.Grounded)
            {
                anim.SetBool("Grounded", Grounded);
            }
            if (force || Walk != lastAnimState.Walk)
            {
                anim.SetFloat("Walk", Walk);
            }
            if (force || yVelocity != lastAnimState.yVelocity)
            {
                anim.SetFloat("yVelocity", yVelocity);
            }
            if (force || Jetpacking != lastAnimState.Jetpacking)
            {
                anim.SetBool("Jetpacking", Jetpacking);
            }
        }
    }

    public struct ZombieAnimationState
    {
        public bool Grounded;
        public float Walk;
        public float yVelocity;
        public string AnimationPlay;

        public void ForceUpdateAnim(Animator anim)
        {
            // Same forced path as the player struct.
            UpdateAnimator(true, anim, this);
        }

        public void UpdateAnimator(Animator anim, ZombieAnimationState lastAnimState)
        {
            UpdateAnimator(false, anim, lastAnimState);
        }

        private void UpdateAnimator(bool force, Animator anim, ZombieAnimationState lastAnimState)
        {
            if (force || Grounded != lastAnimState.Grounded)
            {
                anim.SetBool("Grounded", Grounded);
            }
            if (force || Walk != lastAnimState.Walk)
            {
                anim.SetFloat("Walk", Walk);
            }
            if (force || yVelocity != lastAnimState.yVelocity)
            {
                anim.SetFloat("yVelocity", yVelocity);
            }

            // A one-shot request: the state plays once and the field is cleared. The clearing
            // changes only the struct instance the method was called on, and it happens with or
            // without force.
            if (!string.IsNullOrEmpty(AnimationPlay))
            {
                anim.Play(AnimationPlay);
                AnimationPlay = null;
            }
        }
    }

    public struct NecroInputState
    {
        public int FrameCount;

        public bool RightIsPressed;
        public bool RightWasPressed;
        public bool RightWasReleased;

        public bool LeftIsPressed;
        public bool LeftWasPressed;
        public bool LeftWasReleased;

        /// <summary>
        /// Clears only the edge flags; the held flags stay as they are until input changes them.
        /// </summary>
        public void ResetWas()
        {
            RightWasPressed = RightWasReleased = LeftWasPressed = LeftWasReleased = false;
        }

        public override string ToString()
        {
            return string.Format("FrameCount:{0} RIsP:{1} RWasP:{2} RWasR:{3} LIsP:{4} LWasP:{5} LWasR:{6}", FrameCount, RightIsPressed, RightWasPressed, RightWasReleased, LeftIsPressed, LeftWasPressed, LeftWasReleased);
        }
    }
}
