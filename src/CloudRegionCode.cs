/// <summary>
/// Cloud region codes; au is 5 and none is 4, so declaration order differs from numeric order.
/// </summary>
public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    au = 5,
    none = 4
}
