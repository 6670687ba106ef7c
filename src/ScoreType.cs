/// <summary>
/// The kinds of score the doll awards. ScorePanel keeps a total per kind.
/// </summary>
public enum ScoreType
{
    Damage,
    BrokenBones,
    Dismemberments
}
