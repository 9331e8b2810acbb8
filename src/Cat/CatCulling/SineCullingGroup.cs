/*
 * Replaces the base OnValidate without calling it, so the list is never rebuilt from the scene;
 * any non-Manual type is logged and reset to Manual.
 */
using UnityEngine;
using Cat.LogSystem;

namespace Cat.CatCulling
{
    public class SineCullingGroup : CatCullingGroup
    {
        protected override void OnValidate()
        {
            if (CullingType != ECullingGroupObjectArea.Manual)
            {
                CatLog.Error("SineCullingGroup only accept manual update for now.");
                CullingType = ECullingGroupObjectArea.Manual;
            }
        }
    }
}
