/*
 * Builds a light's view and projection matrices from a set of world-space points B.
 * calcUniformShadowMtx aims a view from eyePos along the light direction and fits B into a unit
 * cube. calcBetterUniformShadowMtx starts from that result, turns the projection toward the
 * camera's view direction and refits. The other static helpers supply the vector sums, homogeneous
 * transforms and min–max bounds these steps use.
 */
using UnityEngine;
using System.Collections.Generic;

public class UniformMath
{
    //新的方向
    public static Vector3 addVector3(Vector3 a, Vector3 b)//Vector3虽然有add方法，但无法在iOS unity5下使用
    {
        Vector3 res = Vector3.zero;
        for (int i = 0; i < 3; ++i)
        {
            res[i] = a[i] + b[i];

        }
        return res;
    }
    /// <summary>
    /// Sums the vectors from eyePos to each point and normalizes the total; an empty list gives the
    /// zero vector.
    /// </summary>
    public static Vector3 calcNewDir(List<Vector3> B, Vector3 eyePos)
    {
        Vector3 res = Vector3.zero;
        for (int i = 0; i < B.Count; i++)
        {
            Vector3 diff = addVector3(B[i], -eyePos);
            res = addVector3(res, diff);
        }
        return res.normalized;
    }
    //正交投影
    public static Matrix4x4 look(Vector3 pos, Vector3 dir, Vector3 up)
    {
        Matrix4x4 mat = Matrix4x4.identity;
        Vector3 x, z;
        // The single-int indexer is column-major, so the rows of the result are x, z and −dir, and
        // x·pos, z·pos and −dir·pos form the translation column. If dir is parallel to up, x and z
        // come out as zero vectors.
        x = Vector3.Cross(dir, up).normalized; //正交方向
        z = Vector3.Cross(dir, x).normalized;
        Vector3 y = dir.normalized;

        mat[0] = x[0];
        mat[1] = z[0];
        mat[2] = -y[0];
        mat[3] = 0;

        mat[4] = x[1];
        mat[5] = z[1];
        mat[6] = -y[1];
        mat[7] = 0;

        mat[8] = x[2];
        mat[9] = z[2];
        mat[10] = -y[2];
        mat[11] = 0;

        mat[12] = Vector3.Dot(x, pos);
        mat[13] = Vector3.Dot(z, pos);
        mat[14] = -Vector3.Dot(y, pos);
        mat[15] = 1;

        return mat;
    }

    public static Vector3 mulHomogenPoint(Matrix4x4 m, Vector3 v)
    {
        Vector3 res = Vector3.zero;

        // Applies all of m to (v, 1), indexed column-major, and divides by w; a w of 0 gives a
        // non-finite result.
        var v0 = m[0] * v[0] + m[4] * v[1] + m[8] * v[2] + m[12];
        var v1 = m[1] * v[0] + m[5] * v[1] + m[9] * v[2] + m[13];
        var v2 = m[2] * v[0] + m[6] * v[1] + m[10] * v[2] + m[14];
        var v3 = m[3] * v[0] + m[7] * v[1] + m[11] * v[2] + m[15];
        res[0] = v0 / v3;
        res[1] = v1 / v3;
        res[2] = v2 / v3;

        return res;
    }
    public static void appendToCubicHull(ref Vector3 min, ref Vector3 max, Vector3 v)
    {
        for (int i = 0; i < 3; ++i)
        {
            // Each bound is checked on its own, so the hull is correct whether both start at the
            // same point or at the float extremes.
            if (v[i] < min[i])
                min[i] = v[i];
            if (v[i] > max[i])
            {
                max[i] = v[i];
            }
        }
    }
    public static void calcCubicHull(ref Vector3 min, ref Vector3 max, ref List<Vector3> ps)
    {
        // An empty list leaves min and max as they were passed in.
        if (ps.Count > 0)
        {
            min = ps[0];
            max = ps[0];

            for (int i = 1; i < ps.Count; ++i)
            {
                appendToCubicHull(ref min, ref max, ps[i]);
            }
        }
    }
    public static Matrix4x4 scaleTranslateToFit(Vector3 vMin, Vector3 vMax)
    {
        Matrix4x4 a = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, -1));
        // Uses the box's x and y ranges directly and its negated z bounds as near and far; the
        // product is then scaled by −1 in z.
        Matrix4x4 b = Matrix4x4.Ortho(vMin[0], vMax[0], vMin[1], vMax[1], -vMin[2], -vMax[2]);
        return a * b;
    }

    public static void calcUniformShadowMtx(List<Vector3> B, out Matrix4x4 proj, out Matrix4x4 view,
        Vector3 eyePos,//焦点视点
            Vector3 lightDir, Vector3 viewDir)
    {
        //计算新的方向,n_new计算最近矩形边，也就是位于左下角的可以放在场景下方
        Vector3 n_new = calcNewDir(B, eyePos);
        //production for light
        Matrix4x4 view1 = UniformMath.look(eyePos, lightDir, n_new);//光线视点
        Matrix4x4 proj1 = UniformMath.transformToUnitCube(view1, ref B);
        proj = proj1;
        view = view1;
    }
    /* Production of turning light */
    public static void calcBetterUniformShadowMtx(List<Vector3> B, out Matrix4x4 proj, out Matrix4x4 view, 
        Matrix4x4 worldCameraView,
        Vector3 eyePos,//焦点视点
            Vector3 lightDir, Vector3 viewDir)
    {
        Matrix4x4 mR = new Matrix4x4();
        // mR maps (x, y, z) to (x, −z, y) and mRInv undoes it, so the projection is adjusted in
        // that turned frame and then brought back.
        mR.m00 = 1; mR.m21 = 1; mR.m12 = -1; mR.m33 = 1;

        Matrix4x4 mRInv = new Matrix4x4();
        mRInv.m00 = 1; mRInv.m21 = -1; mRInv.m12 = 1; mRInv.m33 = 1;

        Matrix4x4 lightView = Matrix4x4.identity;
        Matrix4x4 lightProj = Matrix4x4.identity;

        //计算新的方向,n_new计算最近矩形边，也就是位于左下角的可以放在场景下方
        UniformMath.calcUniformShadowMtx(B, out lightProj, out lightView, eyePos, lightDir, viewDir);
        lightProj = mR * lightProj;
        Vector3 dirToLight = getLSProjViewDir(lightProj * lightView, worldCameraView, B, viewDir);
        // look sends dirToLight onto −z, turning the projection toward the camera's view
        // direction. B is then refitted to the unit cube through the full light transform.
        lightProj = UniformMath.look(Vector3.zero, dirToLight, Vector3.up) * lightProj; //就是转光源方向让，光更好对焦相机
        lightProj = UniformMath.transformToUnitCube(lightProj * lightView, ref B) * lightProj;
        lightProj = mRInv * lightProj;


        view = lightView;
        proj = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, -1)) * lightProj;
    }
    public static Vector3 getNearCameraPoint_ws(Matrix4x4 viewMatrix, List<Vector3> BInWs)
    {
        if (BInWs.Count == 0)
            return new Vector3(0, 0, 0);
        Vector3 nearestCamPoint, wsPoint = BInWs[0];
        // Vector3 widens to Vector4 with w = 0, so the view translation is not applied. It would
        // add the same z to every point, so the ranking by z is unchanged, and the world position
        // of the point with the largest camera z is returned.
        nearestCamPoint = viewMatrix * wsPoint; // ws to cam
        for (int i = 1; i < BInWs.Count; ++i)
        {
            var p = BInWs[i];
            Vector3 camPoint = viewMatrix * p; // ws to cam
            //最近相机点
            if (camPoint.z > nearestCamPoint.z)
            {
                nearestCamPoint = camPoint;
                wsPoint = p;
            }
        }
        return wsPoint;
    }
	
    public static Vector3 getLSProjViewDir(Matrix4x4 lightSpace, Matrix4x4 viewMatrix, List<Vector3> bodyLVS, Vector3 eyePos)
    {
        Vector3 nearP_ws = getNearCameraPoint_ws(viewMatrix, bodyLVS);
        // The offset is the view direction passed in as eyePos; the difference below depends only on
        // how lightSpace maps it.
        Vector3 next_nearP_ws = nearP_ws + eyePos;  // to world space

        Vector3 cam_ls = lightSpace * nearP_ws; // world to light space
        Vector3 next_cam_ls = lightSpace * next_nearP_ws;
        Vector3 res_viewDir_ls = next_cam_ls - cam_ls;
        // y is zeroed so the direction lies in the xz plane; when nothing remains, Vector3.back is
        // returned.
        res_viewDir_ls.y = 0;
        if (res_viewDir_ls.sqrMagnitude <= Mathf.Epsilon)
        {
            return Vector3.back;
        }
        else
        {
            return res_viewDir_ls.normalized;
        }
    }
    public static Matrix4x4 transformToUnitCube(Matrix4x4 matr, ref List<Vector3> b)
    {
        // The bounds start at the float extremes so the first point sets both; with an empty list
        // they stay there and the fit spans them.
        Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
        for (int i = 0; i < b.Count; ++i)
        {
            appendToCubicHull(ref min, ref max, UniformMath.mulHomogenPoint(matr, b[i]));
        }
        Matrix4x4 cubic = scaleTranslateToFit(min, max);
        return cubic;

    }

}
