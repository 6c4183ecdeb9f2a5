// Stand-in for the game's sound manager: PlayClip records the clip's name (no sound is played).
using System.Collections.Generic;

public class SoundMgr
{
    public static readonly SoundMgr Instance = new SoundMgr();
    public readonly List<string> playedClips = new List<string>();

    public void PlayClip(string name)
    {
        playedClips.Add(name);
    }
}
