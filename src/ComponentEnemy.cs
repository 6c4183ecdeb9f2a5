// Stand-in for the enemies' AI components: the default enemy AI, and the escape robots' melee AI with its AI data id.
using UnityEngine;

public class ComponentEnemy : MonoBehaviour
{
}

public class ComponentRobotMelee : MonoBehaviour
{
    public int AIDataId;

    public void GenAIData(int aiId)
    {
        AIDataId = aiId;
    }
}
