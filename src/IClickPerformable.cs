/// <summary>
/// Implemented by a type that acts when it is handed the clicked ScrollElement.
/// </summary>
public interface IClickPerformable
{
    void PerformElementClick(ScrollElement element);
}
