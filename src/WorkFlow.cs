using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves between the game's scenes and sends every log message to the log file.
/// </summary>
public class WorkFlow : MonoBehaviour
{
    public static WorkFlow I;

    private void Awake()
    {
        I = this;
        Application.logMessageReceived -= FileUtil.HandleLog;
        Application.logMessageReceived += FileUtil.HandleLog;
    }

    public void LoadLevel_Creator()
    {
        SceneManager.LoadScene("Creator");
    }
}
