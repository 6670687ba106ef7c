/// <summary>
/// Three window kinds, numbered from zero: Props is 0, Vehicles 1 and Doll 2.
/// </summary>
public enum WindowType
{
    Props,
    Vehicles,
    Doll
}
