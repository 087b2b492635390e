using System;

/// <summary>This enum controls how PhotonTransformView synchronizes the values.</summary>
[Serializable]
public enum OnSerializeTransform
{
    /// <summary>
    /// Not flags: All is 4, not a combination of the other values.
    /// </summary>
    OnlyPosition = 0,

    OnlyRotation = 1,

    OnlyScale = 2,

    PositionAndRotation = 3,

    All = 4
}
