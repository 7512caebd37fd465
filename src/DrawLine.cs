/*
 * Draws a world-space grid on this camera after it renders, one line per unit for x in -13..13 and
 * y in -7..7.
 */
using UnityEngine;

public class DrawLine : MonoBehaviour
{

    public Material material;
    private Camera camera;

    void Awake()
    {
        camera = GetComponent<Camera>();
    }

    void OnPostRender()
    {

        if (!material)
        {
            Debug.LogError("请给材质资源赋值");
            return;
        }
        material.SetPass(0);

        // LoadOrtho makes the viewport span 0..1, so DrawScreenLine divides pixel coordinates by
        // screen size; pixel (960, 540) on 1920×1080 becomes (0.5, 0.5).
        GL.LoadOrtho();
        GL.Begin(GL.LINES);
        // 15 horizontal lines, then 27 vertical ones, all inside one GL.LINES batch.
        for (int i = -7; i <= 7; i++)
        {
            Vector3 leftPoint = camera.WorldToScreenPoint(new Vector3(-13, i, 0));
            Vector3 rightPoint = camera.WorldToScreenPoint(new Vector3(13, i, 0));
            DrawScreenLine(leftPoint.x, leftPoint.y, rightPoint.x, rightPoint.y);
        }
        for (int i = -13; i <= 13; i++)
        {
            Vector3 topPoint = camera.WorldToScreenPoint(new Vector3(i, -7, 0));
            Vector3 bottomPoint = camera.WorldToScreenPoint(new Vector3(i, 7, 0));
            DrawScreenLine(topPoint.x, topPoint.y, bottomPoint.x, bottomPoint.y);
        }
        GL.End();
    }

    void DrawScreenLine(float x1, float y1, float x2, float y2)
    {
        GL.Vertex(new Vector3(x1 / Screen.width, y1 / Screen.height, 0));
        GL.Vertex(new Vector3(x2 / Screen.width, y2 / Screen.height, 0));
    }
}
