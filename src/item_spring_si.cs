/*
 * Keeps the "spring" sprite stretched between the "base" and "move" children every frame.
 */
using UnityEngine;

public class item_spring_si : MonoBehaviour
{
    private Transform spring;
    private Transform baseimg;
    private Transform move;
    // Use this for initialization
    void Start()
    {
        this.baseimg = this.transform.Find("base");
        this.move = this.transform.Find("move");
        this.spring = this.transform.Find("spring");
    }

    // Update is called once per frame
    void Update()
    {
        // Example: move at y 2 and base at 0 give length 2.5, scale 1.25 and y 1.75, so the
        // spring's bottom stays at 0.5.
        var length = this.move.localPosition.y - this.baseimg.localPosition.y+ 0.5f;
        var  _scale = this.spring.localScale;
        this.spring.localScale = new Vector3(_scale.x , length*0.5f, _scale.z);
        var  _pos = this.spring.localPosition;
        this.spring.localPosition =new Vector3(_pos.x, 0.5f +length / 2 , _pos.z);
    }
}
