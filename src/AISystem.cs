// Stand-in for the AI system: holds whether the AI is paused.
public class AISystem
{
    public static readonly AISystem Instance = new AISystem();
    public bool isPaused;

    public void PauseAllAI()
    {
        isPaused = true;
    }

    public void ResumeAllAI()
    {
        isPaused = false;
    }
}
