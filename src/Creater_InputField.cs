/*
 * Holds a label and an input field for one creator UI row.
 */
using UnityEngine;
using UnityEngine.UI;

public class Creater_InputField : MonoBehaviour
{
    public Text title;
    public InputField inputField;

    private void Start()
    {

    }

    private void Update()
    {

    }
}
