/// <summary>
/// Empty component singleton: Instance stays null until InitInstance creates its object.
/// </summary>
public class DebugMenu : SingletonGameObjectManual<DebugMenu>
{
}
