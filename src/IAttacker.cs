/// <summary>
/// Something that can attack any IAttackable target.
/// </summary>
public interface IAttacker
{
    void Attack(IAttackable target);
}
