/*
 * Adds nothing to SineCullingGroup, so the same manual-only rule applies.
 */
using UnityEngine;

namespace Cat.CatCulling
{
    public class SineCombineCullingGroup : SineCullingGroup
    {
    }
}
