// Stand-in for the game's non-human agents (vehicles such as the guard mode's transport): their kind and
// the sounds they play (recorded by an AudioSource on them).
using UnityEngine;

public enum EAgentType { Human, Tank }

public class AgentOther : Agent
{
    public EAgentType AgentType;
    public SoundSetup SoundSetup = new SoundSetup();

    public void SoundPlay(AudioClip clip)
    {
        GetComponent<AudioSource>().PlayOneShot(clip);
    }
}

[System.Serializable]
public class SoundSetup
{
    public AudioClip[] Use;
}
