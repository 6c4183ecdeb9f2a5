using UnityEngine;

/// <summary>The task list panel (UIBattle slides it with its TweenPosition).</summary>
public class UITask : MonoBehaviour
{
}

/// <summary>The level timer under sprite_timeBG.</summary>
public class TimeCount : MonoBehaviour
{
}

/// <summary>The level target's tip.</summary>
public class UITargetTip : MonoBehaviour
{
}

/// <summary>The level target's finish notice.</summary>
public class UITargetFinish : MonoBehaviour
{
}

/// <summary>The level target's dialogue.</summary>
public class UITargetDialogue : MonoBehaviour
{
}
