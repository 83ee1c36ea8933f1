/*
 * Moves the object along an ellipse in its parent's XZ plane, centred on the parent's origin,
 * while keeping its current height.
 */
using UnityEngine;

/// <summary>
/// 在父节点空间中沿椭圆（XZ 平面，中心为父节点原点）移动
/// </summary>
public class MoveByEllipse : MonoBehaviour
{
    public float radiusX = 1f;
    public float radiusZ = 0.5f;
    public float speed = 30f;   //角速度（度/秒）
    private float angle;

    void Update()
    {
        angle += speed * Time.deltaTime;
        float rad = angle * Mathf.Deg2Rad;
        // Example: at an angle of 90° with the default radii the object sits at (0, y, 0.5). The
        // angle keeps growing and is never wrapped.
        transform.localPosition = new Vector3(radiusX * Mathf.Cos(rad), transform.localPosition.y, radiusZ * Mathf.Sin(rad));
    }
}
