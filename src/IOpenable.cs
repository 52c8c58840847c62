/// <summary>
/// Something that can open doors and pass checkpoints while CanOpen allows it.
/// </summary>
public interface IOpenable
{
    bool CanOpen();
}
