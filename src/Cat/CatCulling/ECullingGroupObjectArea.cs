/*
 * Two ways a culling object's area is given: manual or box.
 */
namespace Cat.CatCulling
{
    public enum ECullingGroupObjectArea
    {
        Manual,
        Box
    }
}
