/// <summary>
/// Marks units that are laid again next to themselves after a placement is confirmed
/// (Unit.CheckForDuplicate).
/// </summary>
public interface IDuplicated
{
}
