/*
 * Collision detection modes: Default, Distance or DrawOrder; Default is zero.
 */
namespace DBM.Scenes.GamePlay.Components
{
    public enum CollisionDetection
    {
        Default,
        Distance,
        DrawOrder
    }
}
