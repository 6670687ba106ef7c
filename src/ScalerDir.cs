/// <summary>
/// Four directions, numbered from zero: Right is 0, Left 1, Up 2 and Down 3.
/// </summary>
public enum ScalerDir
{
    Right,
    Left,
    Up,
    Down
}
