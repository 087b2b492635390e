/// <summary>
/// Kinds of AI action: casting, an elusive move, or activation, with or without a target.
/// </summary>
public enum AiActionType
{
    Cast,
    ElusiveMove,
    Activate,
    ActivateOnTarget
}
