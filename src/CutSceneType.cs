/// <summary>
/// Whether a cut scene is a start scene, an end scene, or none.
/// </summary>
public enum CutSceneType
{
    None,
    StartCutScene,
    EndCutScene
}
