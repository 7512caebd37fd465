/*
 * Pairs a label with a toggle for one creator UI row.
 */
using UnityEngine;
using UnityEngine.UI;

public class Creater_Toggle : MonoBehaviour
{
    public Text title;
    public Toggle toggle;
}
