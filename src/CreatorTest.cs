/*
 * Registers a callback that tints the sprites of overlapping colliders green after a successful
 * link test, then turns them white again one second later. backToCreator hands control back to the
 * level creator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreatorTest : MonoBehaviour
{
    private void Awake()
    {
        
     
    }

    void Start()
    {
        // Assignment, so it replaces any callback set before.
        GameManager.I.linkTestSuccessAction=(List<Collider2D> overLapC2ds)=> {
            this.SetOverLapColor(overLapC2ds, Color.green);
        };
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Covers SpriteRenderers on each collider's object and its children. The reset call passes
    /// false so whitening does not schedule another reset. The handle is stored in
    /// GameManager.I.coroutineByLink, overwriting the previous one.
    /// </summary>
    private void SetOverLapColor(List<Collider2D> overLapC2ds, Color color, bool isStartNewCorout = true)
    {

        foreach (var item in overLapC2ds)
        {
            foreach (var sprite in item.GetComponentsInChildren<SpriteRenderer>())
            {
                sprite.color = color;
            }
        }

        if (isStartNewCorout)
        {
            GameManager.I.coroutineByLink = this.StartCoroutine(this.ResetSpriteRender(overLapC2ds));
        }
    }

    IEnumerator ResetSpriteRender(List<Collider2D> overLapC2ds)
    {
        yield return new WaitForSeconds(1);
        SetOverLapColor(overLapC2ds, Color.white, false);
    }

    public void backToCreator()
    {
        WorkFlow.I.LoadLevel_Creator();
    }

}
