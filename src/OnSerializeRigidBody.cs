using System;

/// <summary> This enum controls how PhotonRigidbodyView synchronizes rigidbody values. </summary>
[Serializable]
public enum OnSerializeRigidBody
{
    /// <summary>
    /// Not flags: All is 2, not a combination of the other two values.
    /// </summary>
    OnlyVelocity = 0,

    OnlyAngularVelocity = 1,

    All = 2
}
