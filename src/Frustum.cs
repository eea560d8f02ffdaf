using UnityEngine;

/// <summary>
/// Frustum
/// </summary>
public class Frustum
{

    #region DATA_MEMBERS 자료 멤버    
    /// <summary>
    /// znear of frustrum principal axis
    ///   frustrum 주 축의 znear
    /// </summary>
    public float znear { get; private set; }

    /// <summary>
    /// zfar of frustrum principal axis
    ///   frustrum 주 축의 zfar
    /// </summary>
    public float zfar { get; private set; }

    /// <summary>
    /// horizontal field of view
    ///   수평 시야
    /// </summary>
    public float hfov { get; private set; }

    /// <summary>
    /// vertical field of view
    ///   수직 시야
    /// </summary>
    public float vfov { get; private set; }

    /// <summary>
    /// up vector of frustrum plane
    ///   frustrum 평면의 윗 방향 벡터
    /// </summary>
    public Vector3 up { get; private set; }
   
    /// <summary>
    /// down vector of frustrum plane
    ///    frustrum 평면의 아래 방향 벡터 
    /// </summary>
    public Vector3 down { get; private set; }

    /// <summary>
    /// left vecotr of frustrum plane
    ///   frustrum 평면의 왼 방향 벡터 
    /// </summary>
    public Vector3 left { get; private set; }

    /// <summary>
    /// right vector of frustrum plane
    ///   frustrum 평면의 오른쪽 방향 벡터 
    /// </summary>
    public Vector3 right { get; private set; }   
    #endregion


    #region CONSTRUCTOR 생성자
    /// <summary>
    /// constructor
    /// </summary>
    public Frustum() { }   
    #endregion


    #region PUBLIC_METHODS 공개 메소드
    /// <summary>
    /// initializes frustrum with its attributes.
    ///   그들의 특성과 함께 frustrum을 초기화합니다.
    /// </summary>
    /// <param name="hf">horizontal field of view</param>
    /// <param name="vf">vertical field of view</param>
    /// <param name="zn">znear of frustrum principal axis</param>
    /// <param name="zf">zfar of frustrum principal axis</param>
    public void Set(float hf, float vf, float zn, float zf)
    {
        hfov = hf;
        vfov = vf;
        znear = zn;
        zfar = zf;

        // Half-angles, since each side plane sits half the field of view from the axis.
        float angle_in_rad_h = hfov * 0.5f * Mathf.Deg2Rad;
        float angle_in_rad_v = vfov * 0.5f * Mathf.Deg2Rad;

        // Outward plane normals in local space looking along +z; e.g. vfov 90 gives up = (0,
        // 0.707, -0.707).
        up = new Vector3(0, +Mathf.Cos(angle_in_rad_v), -Mathf.Sin(angle_in_rad_v));
        down = new Vector3(0, -Mathf.Cos(angle_in_rad_v), -Mathf.Sin(angle_in_rad_v));
        left = new Vector3(-Mathf.Cos(angle_in_rad_h), 0, -Mathf.Sin(angle_in_rad_h));
        right = new Vector3(+Mathf.Cos(angle_in_rad_h), 0, -Mathf.Sin(angle_in_rad_h));
    }


    /// <summary>
    /// checks whether the point is located inside of frustrum.
    ///   포인트가 frustrum 안쪽에 위치하는지 여부를 확인합니다.
    /// </summary>
    /// <param name="position">the point to check</param>
    /// <returns>whether the point is located inside of frustrum</returns>
    public bool Contains(Vector3 position)
    {
        // Point must be in local space of the frustum; inside means between znear and zfar and on
        // the inner side of all four planes.
        return position.z >= znear && position.z <= zfar && 
            Vector3.Dot(position, up) <= 0 && Vector3.Dot(position, down) <= 0 && 
            Vector3.Dot(position, left) <= 0 && Vector3.Dot(position, right) <= 0;
    }


    /// <summary>
    /// presents frustrum in the given color
    /// frustum를 주어진 색으로 표시합니다. 
    /// </summary>
    /// <param name="position">a position in 3d space</param>
    /// <param name="rotation">a quaternion for rotation</param>
    /// <param name="color">a color for debugging</param>
    public void DebugDraw(Vector3 position, Quaternion rotation, Color color)
    {
        float angle_in_rad_h = hfov * 0.5f * Mathf.Deg2Rad;
        float angle_in_rad_v = vfov * 0.5f * Mathf.Deg2Rad;

        float tan_h = Mathf.Tan(angle_in_rad_h);
        float tan_v = Mathf.Tan(angle_in_rad_v);

        // Far-plane half extents; tan 45° with zfar 10 gives a half-width of 10.
        Vector3 width_vertical1 = new Vector3(tan_h * zfar, 0, 0);
        Vector3 length_vertical = new Vector3(0, tan_v * zfar, 0);
        Vector3 depth = new Vector3(0, 0, zfar);

        Vector3 width_vertical = width_vertical1 + length_vertical;
        Vector3 width_vertical_inv = width_vertical1 - length_vertical;

        // p1 to p4 are the far corners, joined to the apex and to each other.
        Vector3 p1 = position + rotation * (depth - width_vertical);
        Vector3 p2 = position + rotation * (depth + width_vertical_inv);
        Vector3 p3 = position + rotation * (depth - width_vertical_inv);
        Vector3 p4 = position + rotation * (depth + width_vertical);

        Debug.DrawLine(position, p1, color);
        Debug.DrawLine(position, p2, color);
        Debug.DrawLine(position, p3, color);
        Debug.DrawLine(position, p4, color);

        Debug.DrawLine(p1, p2, color);
        Debug.DrawLine(p3, p4, color);
        Debug.DrawLine(p1, p3, color);
        Debug.DrawLine(p2, p4, color);
    }
    #endregion
}
