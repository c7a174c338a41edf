/*
 * Computes a trapezoidal shadow-map matrix. The camera frustum is projected into the light's 2D
 * post-projective plane, a trapezoid is fitted around it, and that trapezoid is warped toward the
 * clip square. computeTsmMatrix drives the flow and calls setTrapezoidResolution in a loop that
 * searches the trapezoid's shape. setTrapezoidResolution builds the four corners and passes them
 * to trapezoid_to_clip. The 3×3 results sit in the upper-left of Matrix4x4 values and are expanded
 * to 4×4 only at the end.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class TSMMath
{
	/// <summary>
	/// Multipliers on the x and y offset terms in the affine branch of trapezoid_to_clip; at 1 they
	/// leave that mapping unchanged.
	/// </summary>
	public static float xmult = 1f;
	public static float ymult = 1f;

    static float DET2(float a, float b, float c, float d)
    {
        return a * d - b * c;
    }
    static float DOT2(Vector2 u, Vector2 v)
    {
        return u[0] * v[0] + u[1] * v[1];
    }
    /// <summary>
    /// Intersects line g0–g1 with line h0–h1 using only x and y, by Cramer's rule. d is the
    /// reciprocal of the direction determinant and is seeded into both components, and each
    /// component is then scaled by its own numerator determinant. Parallel lines make that
    /// determinant 0, and the result is not finite.
    /// </summary>
    static Vector2 intersect(Vector3 g0, Vector3 g1, Vector3 h0, Vector3 h1)
    {
        Vector2 p = Vector2.zero;
        Int32 i;
        float a, b, d;
        /* setup matrix A */
        i = 0;
        d = 1.0f / (DET2(g0[0] - g1[0], g0[1] - g1[1], h0[0] - h1[0], h0[1] - h1[1]));
        p[1] = d;
        p[i] = d;
        /* setup vector b */
        a = DET2(g0[0], g0[1], g1[0], g1[1]);
        b = DET2(h0[0], h0[1], h1[0], h1[1]);
        /* Solve for [x, y] using Cramers rules */
        p[0] *= DET2(a, g0[0] - g1[0], b, h0[0] - h1[0]);
        p[1] *= DET2(a, g0[1] - g1[1], b, h0[1] - h1[1]);

        return p;
    }
    /// <summary>
    /// Arguments are read row by row, so the first three fill row 0. Everything outside the
    /// upper-left 3×3, including m33, stays 0.
    /// </summary>
    static Matrix4x4 ASSIGN_MAT(float u0, float u3, float u6, float u1, float u4, float u7, float u2, float u5, float u8)
    {
        Matrix4x4 mat = Matrix4x4.zero;
        mat.m00 = u0;
        mat.m01 = u3;
        mat.m02 = u6;
        mat.m10 = u1;
        mat.m11 = u4;
        mat.m12 = u7;
        mat.m20 = u2;
        mat.m21 = u5;
        mat.m22 = u8;
        return mat;
    }
    /// <summary>
    /// Builds a 3×3 warp in the upper-left block. Row 0 starts as half the t3→t2 edge and row 1 as
    /// its perpendicular. The point where sides t0–t3 and t1–t2 meet is then moved to the origin,
    /// and the x0 shear puts the middle of t2 and t3 on x = 0. DOT2 reads only the first two
    /// entries of each row.
    /// </summary>
    static Matrix4x4 map_Trapezoid_To_Square(Vector2 t0, Vector2 t1, Vector2 t2, Vector2 t3)
    {
        float x0, y0;
        float x3, y3;
        Matrix4x4 A = ASSIGN_MAT(
            0.5f * (t2[0] - t3[0]), 0.5f * (t2[1] - t3[1]), (0.5f * (t2[0] - t3[0])) * (0.5f * (t2[0] - t3[0])) + (0.5f * (t2[1] - t3[1])) * (0.5f * (t2[1] - t3[1])),
            0.5f * (t2[1] - t3[1]), -0.5f * (t2[0] - t3[0]), (0.5f * (t2[0] - t3[0])) * (0.5f * (t2[1] - t3[1])) - (0.5f * (t2[1] - t3[1])) * (0.5f * (t2[0] - t3[0])),
            0, 0, 1);

        Vector2 pk = intersect(t0, t3, t1, t2);
        A.m02 = -DOT2(A.GetRow(0), pk);
        A.m12 = -DOT2(A.GetRow(1), pk);

        x0 = DOT2(A.GetRow(0), t2) + A.m02; y0 = DOT2(A.GetRow(1), t2) + A.m12;
        x3 = DOT2(A.GetRow(0), t3) + A.m02; y3 = DOT2(A.GetRow(1), t3) + A.m12;
        x0 = -(x0 + x3) / (y0 + y3);
        A.m00 += A.m10 * x0; A.m01 += A.m11 * x0; A.m02 += A.m12 * x0;
		bool parrallelCase = true;

        //------------------
        //形成一个透视四边形	
        if (parrallelCase)
        {
            // Rows 0 and 1 are scaled so t2 lands at 1 in both. Row 1 is copied into row 2 so that
            // w follows y, and the later steps rebase and rescale row 1 against that w.
            x0 = 1f / (DOT2(A.GetRow(0), t2) + A.m02);
            y0 = 1f / (DOT2(A.GetRow(1), t2) + A.m12);
            A.m00 *= x0; A.m01 *= x0; A.m02 *= x0;
            A.m10 *= y0; A.m11 *= y0; A.m12 *= y0;
            A.m20 = A.m10; A.m21 = A.m11; A.m22 = A.m12;
            A.m12++;
            x0 = DOT2(A.GetRow(1), t0) + A.m12; y0 = DOT2(A.GetRow(2), t0) + A.m22;
            x3 = DOT2(A.GetRow(1), t2) + A.m12; y3 = DOT2(A.GetRow(2), t2) + A.m22;
            x0 = -0.5f * (x0 / y0 + x3 / y3);
            A.m10 += A.m20 * x0; A.m11 += A.m21 * x0; A.m12 += A.m22 * x0;
            x0 = DOT2(A.GetRow(1), t0) + A.m12; y0 = DOT2(A.GetRow(2), t0) + A.m22;
            x3 = -y0 / x0;
            A.m10 *= x3; A.m11 *= x3; A.m12 *= x3;
        }

        return A;
    }

    static Matrix4x4 normalizeTrapezoid(Vector2 t0, Vector2 t1, Vector2 t2, Vector2 t3)
    {
        Matrix4x4 C = Matrix4x4.zero;
        C = map_Trapezoid_To_Square(t0, t1, t2, t3);
        return C;
    }
    public static Matrix4x4 computeTsmMatrix(Camera eye, 
        Matrix4x4 LightView, Matrix4x4 LightProj, float tsmDistance, float percentage, int shadowmapHeight, 
				float farDistancePercentage, 
						float LDotV)
    {
        Matrix4x4 tsmMat = Matrix4x4.zero;

        List<Vector2> projP = new List<Vector2>();
        List<Vector2> projP2 = new List<Vector2>();
        Matrix4x4 lightSpace = LightProj * LightView;

        List<Vector4> worldSpaceP = ProjectionReporter.GetWorldSpaceVertices(eye.projectionMatrix, eye.worldToCameraMatrix, farDistancePercentage);

        // The far plane is set to tsmDistance only for the second query and is restored right
        // after. worldSpaceP_C is therefore the frustum cut at that distance, and the camera is
        // left as it was.
        float farP = eye.farClipPlane;
        eye.farClipPlane = tsmDistance;
        List<Vector4> worldSpaceP_C = ProjectionReporter.GetWorldSpaceVertices(eye.projectionMatrix, eye.worldToCameraMatrix, farDistancePercentage);
        eye.farClipPlane = farP;

        Vector4 v = Vector4.zero;
        // Each corner is taken through the light transform and divided by w, leaving its 2D
        // position in the light's plane.
        for (int i = 0; i < 8; i++)
        {
            v = lightSpace * worldSpaceP[i];
            projP.Add(new Vector2(v[0] / v[3], v[1] / v[3]));
            v = lightSpace * worldSpaceP_C[i];
            projP2.Add(new Vector2(v[0] / v[3], v[1] / v[3]));
        }

        // Mid point in near and far plane
        Vector4 midPointNear = 0.5f * (worldSpaceP[2] - worldSpaceP[0]) + worldSpaceP[0];
        Vector4 midPointFar = 0.5f * (worldSpaceP[6] - worldSpaceP[4]) + worldSpaceP[4];
        midPointNear = lightSpace * midPointNear;
        midPointFar = lightSpace * midPointFar;
        Vector2 t_midPointNear = new Vector2(midPointNear[0] / midPointNear[3], midPointNear[1] / midPointNear[3]);
        Vector2 t_midPointFar = new Vector2(midPointFar[0] / midPointFar[3], midPointFar[1] / midPointFar[3]);

        //计算眼线
        Line2D eyeLine = new Line2D(t_midPointNear, t_midPointFar);
        //计算过近裁面中点的垂线
        //下方边，延长线方向，out
        Line2D lineBot = eyeLine.ortho();
        Vector2 pointBotMax = lineBot.maxPointToLine(projP);

        // P_hat = (bottom, eyeline)
        //顶部平行线
        Line2D lineTop = lineBot.parallel(pointBotMax);
        Vector2 pointTopMax = lineTop.maxPointToLine(projP);

        //上方边，延长线方向，out

        Line2D lineTopSys = lineTop.parallel(pointTopMax);
        // lineTop serves as the trapezoid's base, and lineTopSys, drawn through the point
        // maxPointToLine returns, serves as the opposite edge. d1 is measured against the
        // shortened frustum projP2.
        Vector2 lineTopSysMaxPoint = lineTopSys.maxPointToLine(projP2);
        float d1 = Mathf.Abs(lineTopSys.distpoint(lineTopSysMaxPoint)); // lowerbound for d2        
        float percent_ = 0;
        // Each search step lowers percentage by 100 / shadowmapHeight, e.g. about 0.0977 for a
        // height of 1024.
        float dw = 100f / shadowmapHeight;
        float percentage1 = percentage;
        Matrix4x4 trapeztoaidMat = Matrix4x4.zero;
        percentage1 = percentage;
        // Each pass builds a trapezoid, warps the shortened frustum with it and measures the
        // convex-hull area. The loop goes on while the area keeps growing and stops at the first
        // drop or once percentage falls below 0. If percentage starts negative, no pass runs and
        // the zero matrix is expanded.
        while (percentage1 >= 0)
        {
            trapeztoaidMat = setTrapezoidResolution(percentage1, d1, lineTop, lineTopSys, eyeLine,
                        projP,
                        LDotV);

            var tsmedP = new List<Vector2>();
            for (int i = 0; i < projP2.Count; i++)
            {
                // The 3×3 matrix is applied to (x, y, 1) and the result is divided by its third
                // component.
                var transformedPoint = trapeztoaidMat * new Vector3(projP2[i][0], projP2[i][1], 1);
                tsmedP.Add(new Vector2(transformedPoint[0] / transformedPoint[2], transformedPoint[1] / transformedPoint[2]));
            }
            //计算凸包最小面积
            float newArea = Convexhull2D.area(tsmedP);
            if (newArea < percent_)
            {
                percentage1 += dw;
                break;
            }
            percent_ = newArea;
            percentage1 -= dw;
        }

        // The first two rows and columns of the 3×3 keep their place. Its third row and column
        // move to index 3 so they act on w, and z passes through unchanged with m22 = 1.
        tsmMat.m00 = trapeztoaidMat.m00; tsmMat.m10 = trapeztoaidMat.m10; tsmMat.m20 = 0; tsmMat.m30 = trapeztoaidMat.m20;
        tsmMat.m01 = trapeztoaidMat.m01; tsmMat.m11 = trapeztoaidMat.m11; tsmMat.m21 = 0; tsmMat.m31 = trapeztoaidMat.m21;
        tsmMat.m02 = 0; tsmMat.m12 = 0; tsmMat.m22 = 1; tsmMat.m32 = 0;
        tsmMat.m03 = trapeztoaidMat.m02; tsmMat.m13 = trapeztoaidMat.m12; tsmMat.m23 = 0; tsmMat.m33 = trapeztoaidMat.m22;

        return tsmMat;
    }

    static Matrix4x4 setTrapezoidResolution(float percentage, float d1, Line2D bottom, Line2D top, Line2D lineofsight,
        List<Vector2> eyeTrans, float LDotV)
    {
        Matrix4x4 tsmTrapzoid = Matrix4x4.zero;
        Vector2 bottomA = bottom.getA();
        // This is the distance from top to the point getA returns on bottom; d1 comes in from
        // computeTsmMatrix.
        float d2_cutpoint_distance = Mathf.Abs(top.distpoint(bottomA)); // lowerbound for d2
        // Maps percentage 0..100 onto 1..−1; e.g. 80 gives −0.6.
        float n__ = -(2 * (percentage) / 100 - 1); //想要得到的不等式比例
        // Example: with d2_cutpoint_distance = 10, d1 = 2 and n__ = −0.6, the numerator is
        // 10·2·0.4 = 8 and the denominator is 10 − 4 + 6 = 12, so d2_desired ≈ 0.67.
        float d2_desired = (d2_cutpoint_distance * d1 + d2_cutpoint_distance * d1 * n__) / (d2_cutpoint_distance - 2 * d1 - d2_cutpoint_distance * n__);
        Vector2 t2 = Vector2.zero;
        Vector2 t3 = Vector2.zero;
        Vector2 t0 = Vector2.zero;
        Vector2 t1 = Vector2.zero;

        //求修改的交点
        Line2D.intersect(ref t2, top, lineofsight);
        Line2D.intersect(ref t3, bottom, lineofsight);
        // getPoint2

        Vector2 gotoPoint2 = t3 - t2;
        float normal = -d2_desired / (gotoPoint2.magnitude);
        // t2 and t3 are where the line of sight crosses top and bottom. needPoint2 lies on that
        // line at distance d2_desired from t2, on the side away from t3, and both side lines of
        // the trapezoid run through it.
        Vector2 needPoint2 = t2 + gotoPoint2 * normal;

        //射线方向
        float angle1 = float.MaxValue;
        float angle2 = float.MaxValue;
        int ei_1 = 0;
        int ei_2 = 0;
        float angle;
        //偏离远的线，得到有个单位向量U1,U2, 计算它们的夹角
        gotoPoint2 = needPoint2 - t2;
        gotoPoint2.Normalize();
        // Only points 4 to 7 are tested. On each side of the line of sight, by the ccw sign, the
        // point kept is the one whose direction from needPoint2 makes the smallest angle with the
        // t2→needPoint2 direction. If all four fall on one side, the other index stays 0 and
        // eyeTrans[0] is used.
        for (int ei = 4; ei < 8; ei++)
        {
            var new_eye = eyeTrans[ei];
            //计算直接的角度
            new_eye = new_eye - needPoint2;
            new_eye.Normalize();
            angle = Mathf.Acos(Vector2.Dot(new_eye, gotoPoint2)); // get angle of vector
            if (Convexhull2D.ccw(t2, t3, eyeTrans[ei]) < 0)
            {
                //取最小夹角
                if (angle < angle1)
                {
                    angle1 = angle;
                    ei_1 = ei;
                }
            }
            else
            {
                if (angle < angle2)
                {
                    angle2 = angle;
                    ei_2 = ei;
                }
            }
        }
        //偏离最远的线
        t0 = eyeTrans[ei_1]; t1 = eyeTrans[ei_2];
        Line2D maxA = new Line2D(needPoint2, t1);
        Line2D maxB = new Line2D(needPoint2, t0);
        // find cutpoint t2,t3 , aT + bV, (0 <= a, b <= 1)
        t2 = Vector2.zero;
        t3 = Vector2.zero;
        var t4 = Vector2.zero;
        var t5 = Vector2.zero;
        // The two side lines are cut by bottom and top to get four corners, passed as t2, t3, t5,
        // t4 so consecutive corners run around the trapezoid.
        Line2D.intersect(ref t2, bottom, maxA);
        Line2D.intersect(ref t3, bottom, maxB);
        Line2D.intersect(ref t5, top, maxB);
        Line2D.intersect(ref t4, top, maxA);

        // compute matrix
        bool parallelCase = LDotV > 0.65;
        tsmTrapzoid = trapezoid_to_clip(t2.x, t2.y, t3.x, t3.y, t5.x, t5.y, t4.x, t4.y, parallelCase);

        return tsmTrapzoid;
    }

    /// <summary>
    /// First a rotation and translation put p0 at the origin with p0→p1 along +x. A shear then
    /// moves p3 onto x = 0. After that, n1 and n2 are the x positions of p1 and p2, and ny is p3's
    /// height.
    /// </summary>
    static Matrix4x4 trapezoid_to_clip(
        float xp0, float yp0,
        float xp1, float yp1,
        float xp2, float yp2,
        float xp3, float yp3,
        bool parallelCase)
    {
        float g, h, i, A, B, C, D, E, F, oneOverDen, nx, ny, n1, n2, sclx, scly;
        float x10 = xp1 - xp0;
        float y10 = yp1 - yp0;

        float n10 = Mathf.Sqrt(x10 * x10 + y10 * y10);
        float sinA = -y10 / n10;
        float cosA = x10 / n10;

        //平移至不平行直线相交点上
        A = cosA;
        B = -sinA;
        C = sinA * yp0 - cosA * xp0;
        D = sinA;
        E = cosA;
        F = -(sinA * xp0 + cosA * yp0);

        nx = A * xp3 + B * yp3 + C;
        ny = D * xp3 + E * yp3 + F;
        oneOverDen = -nx / ny;

        A += oneOverDen * D;
        B += oneOverDen * E;
        C += oneOverDen * F;
        n1 = A * xp1 + B * yp1 + C;
        n2 = A * xp2 + B * yp2 + C;
        oneOverDen = ny / (n2 - n1);
        if (!parallelCase)
        {
            // F is shifted by ny·n1/(n2−n1), and the y row scaled by sclx becomes the w row (g, h,
            // i). Rows 0 and 1 are then rescaled and offset by that w row through p.
            oneOverDen *= n1;
            F += oneOverDen;

            scly = 2 / (n2);
            sclx = 1 / (ny + oneOverDen);
            float p = 2 * (sclx * oneOverDen) / (1 - (sclx * oneOverDen));
            g = D * sclx;
            h = E * sclx;
            i = F * sclx;
            D = (p + 1) * g;
            E = (p + 1) * h;
            F = (p + 1) * i - p;
            A = scly * A - g;
            B = scly * B - h;
            C = scly * C - i;
        }
        else
        {
            // x is scaled by 2/n2 and y by 2/ny, then each is offset by −1. Example: p0 (0,0), p1
            // (4,0), p2 (4,2), p3 (0,2) give A = 0.5, C = −1, E = 1, F = −1, so p0 maps to (−1,−1)
            // and p2 to (1,1), with w fixed at 1.
            scly = 2 / n2;
            sclx = 2 / ny;
            A *= scly;
            B *= scly;
            C = -1 + xmult*C * scly;
            D *= sclx;
            E *= sclx;
            F = -1 + ymult*F * sclx;
            g = 0; h = 0; i = 1;
        }
        Matrix4x4 b = Matrix4x4.zero;
            b.m00 = A;
	        b.m01 = B;
	        b.m02 = C;
	        b.m10 = D;
	        b.m11 = E;
	        b.m12 = F;
	        b.m20 = g;
	        b.m21 = h;
	        b.m22 = i;
            if (!parallelCase)
            {
                return b;
            }
            else
            {
                // The affine matrix is returned in the same layout as the perspective one.
                return b;
            }
    }
}
