/*
 * Extension helpers that change one part of a Transform's rotation, position or scale, build
 * changed vector copies and set parts of a color. Transform properties return copies of their
 * vectors, so each setter reads the value, changes one field and assigns it back. The vector and
 * color helpers return new values and leave their input as it is.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenneVio.Extensions.Unity
{
    public static class TransformExtensions
    {
        public static void SetRotationZ(this Transform trs, float z)
        {
            var euler = trs.eulerAngles;
            euler.z = z;
            trs.eulerAngles = euler;
        }

        /// <summary>
        /// Same as SetRotationZ, but the angle is relative to the parent.
        /// </summary>
        public static void SetLocalRotationZ(this Transform trs, float z)
        {
            var euler = trs.localEulerAngles;
            euler.z = z;
            trs.localEulerAngles = euler;
        }

        public static void SetScaleXYZ(this Transform trs, float scale)
        {
            trs.localScale = new Vector3(scale, scale, scale);
        }

        public static void SetY(this Transform trs, float y)
        {
            var pos = trs.position;
            pos.y = y;
            trs.position = pos;
        }

        public static void SetZ(this Transform trs, float z)
        {
            var pos = trs.position;
            pos.z = z;
            trs.position = pos;
        }

        public static void SetLocalZ(this Transform trs, float z)
        {
            var pos = trs.localPosition;
            pos.z = z;
            trs.localPosition = pos;
        }

        /// <summary>
        /// 자식 목록 (복사본이라 돌면서 지워도 됨)
        /// </summary>
        public static List<Transform> GetChildren(this Transform trs)
        {
            var children = new List<Transform>(trs.childCount);
            for (int i = 0; i < trs.childCount; i++)
            {
                children.Add(trs.GetChild(i));
            }

            return children;
        }
    }

    public static class VectorExtensions
    {
        public static Vector2 WithIncY(this Vector2 vec, float y)
        {
            return new Vector2(vec.x, vec.y + y);
        }

        public static Vector3 WithIncXY(this Vector3 vec, Vector3 inc)
        {
            // z stays vec.z; inc.z is ignored.
            return new Vector3(vec.x + inc.x, vec.y + inc.y, vec.z);
        }

        public static Vector3 WithIncXYZ(this Vector3 vec, float inc)
        {
            // The same amount goes to all three axes, e.g. (1, 2, 3) with 0.5 gives (1.5, 2.5,
            // 3.5).
            return new Vector3(vec.x + inc, vec.y + inc, vec.z + inc);
        }

        public static Vector3 ToVector3(this Vector2 vec)
        {
            return new Vector3(vec.x, vec.y, 0f);
        }

        /// <summary>
        /// Short alias of ToVector3, so z is 0.
        /// </summary>
        public static Vector3 ToV3(this Vector2 vec)
        {
            return vec.ToVector3();
        }
    }

    public static class ColorExtensions
    {
        public static Color WithAlpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        public static void SetRgb(this Graphic graphic, Color color)
        {
            // Only RGB changes. The graphic keeps its current alpha, so a fade set elsewhere is
            // not undone.
            graphic.color = new Color(color.r, color.g, color.b, graphic.color.a);
        }
    }
}
