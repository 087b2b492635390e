/// <summary>
/// Something that can receive damage as an integer amount.
/// </summary>
public interface IAttackable
{
    void TakeDamage(int damage);
}
