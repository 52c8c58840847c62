/// <summary>
/// Something that can pick up items while CanGet allows it.
/// </summary>
public interface IGettable
{
    bool CanGet();
}
