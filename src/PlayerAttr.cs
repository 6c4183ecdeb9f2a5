/// <summary>
/// The hero's attributes shown on the HUD.
/// </summary>
public class PlayerAttr
{
    public string heroName;
}
