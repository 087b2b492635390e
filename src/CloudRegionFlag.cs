/*
 * Cloud regions as bit flags that combine, for example eu | asia = 1 + 4 = 5.
 */
using System;

[Flags]
public enum CloudRegionFlag
{
    eu = 1,
    us = 2,
    asia = 4,
    jp = 8,
    au = 16
}
