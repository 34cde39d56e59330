/// <summary>
/// Marks a scene's controller; nothing is called through it.
/// </summary>
public interface ISceneController
{
}
