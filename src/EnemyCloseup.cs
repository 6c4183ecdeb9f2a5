/// <summary>
/// An enemy's close-up card: its name and description.
/// </summary>
public class EnemyCloseup
{
    public string name;
    public string enemyDesc;
}
