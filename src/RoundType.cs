/// <summary>
/// Round kinds; their int values follow declaration order, starting with NORMAL at 0.
/// </summary>
public enum RoundType
{
    NORMAL,
    SHOP,
    BOSS
}
