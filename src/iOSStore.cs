/*
 * Plain class with no members, not derived from MonoBehaviour.
 */
using MovementEffects;

public class iOSStore
{
}
