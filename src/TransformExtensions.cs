/*
 * Transform helpers: one replaces only the local X position and keeps Y and Z; the other sets a
 * uniform local scale.
 */
using UnityEngine;

public static class TransformExtensions
{
    //X座標だけ変更
    public static void localPositionX(this Transform t, float x)
    {
        Vector3 p = t.localPosition;
        p.x = x;
        t.localPosition = p;
    }

    //XYZを同じ値でスケール
    public static void setScaleXYZ(this Transform t, float s)
    {
        t.localScale = new Vector3(s, s, s);
    }
}
