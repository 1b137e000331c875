/// <summary>
/// Choice among orthogonal, diagonal, or both kinds of direction.
/// </summary>
public enum Angles
{
    ORTHOGONAL,
    DIAGONAL,
    BOTH
}
