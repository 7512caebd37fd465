using UnityEngine;
using UnityEngine.UI;

public class GameItemTestScene : MonoBehaviour
{
    /// <summary>
    /// The last instance to wake becomes the shared instance.
    /// </summary>
    public static GameItemTestScene I;

    public string readyLoadLevelId = "100101";
    private void Awake()
    {
        I = this;
    }
    void Start()
    {
        // Loads the level id given in the inspector when the test scene starts.
        GameManager.I.LoadLevel(this.readyLoadLevelId, false);
    }

    // Update is called once per frame
    void Update()
    {

    }


}
