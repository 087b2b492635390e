/// <summary>
/// Options for PhotonView ownership handling.
/// </summary>
public enum OwnershipOption
{
    /// <summary>
    /// Only the current owner can control a PhotonView, fixed forever.
    /// </summary>
    Fixed = 0,
    /// <summary>
    /// Ownership can be taken away from the current owner who can't object.
    /// </summary>
    Takeover = 1,
    /// <summary>
    /// The owner of the PhotonView can agree or reject transfers when requested.
    /// </summary>
    Request = 2,
}
