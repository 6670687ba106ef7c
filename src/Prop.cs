/// <summary>
/// A shop prop placed on a level's prop placeholder (prefabs under Resources/Props). The one named
/// "None" is empty and leaves the placeholder bare.
/// </summary>
public class Prop : BaseShopElement
{
}
