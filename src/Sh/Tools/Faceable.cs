/*
 * Declares a left or right facing direction that implementers expose read-only.
 */
namespace Sh.Tools
{
    public enum FaceDirection
    {
        Left,
        Right
    }

    public interface Faceable
    {
        FaceDirection faceDirection { get; }
    }
}
