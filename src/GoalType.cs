/// <summary>
/// Goal kinds, numbered from zero in the order listed: Score is 0 and Meters is 11.
/// </summary>
public enum GoalType
{
    Score,
    ScoreWithoutVehicle,
    Air,
    Flips,
    VehicleParts,
    Velocity,
    Bones,
    TNT,
    ScoreAlive,
    Arrows,
    Saws,
    Meters
}
