using System.Collections.Generic;

/// <summary>A named game setting, made with its default on first use.</summary>
public class CVar
{
    static readonly Dictionary<string, CVar> cvars = new Dictionary<string, CVar>();
    public bool Boolean;

    public static CVar GetSafeCvar(string name, bool defaultValue)
    {
        CVar cvar;
        if (!cvars.TryGetValue(name, out cvar))
            cvars[name] = cvar = new CVar { Boolean = defaultValue };
        return cvar;
    }
}
