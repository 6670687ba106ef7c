/// <summary>
/// Statistic names, numbered from zero in the order listed: StartsCount is 0 and
/// TotalDismemberments is 13.
/// </summary>
public enum StatisticsName
{
    StartsCount,
    BestScore,
    BrokenBones,
    MaxBrokenBones,
    BrokenHead,
    BrokenArms,
    BrokenSpine,
    BrokenLegs,
    BrokenVehicleParts,
    FlipsCount,
    MaxFlipsCount,
    AirTime,
    MaxAirTime,
    TotalDismemberments
}
