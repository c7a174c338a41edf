/*
 * Converts the corners of the clip-space cube back to world space through the inverse of
 * projection times view. It either draws a camera's frustum as debug lines or gives callers corner
 * points for shadow volumes. Update draws the attached camera's frustum each frame, in edit mode
 * too. GetWorldSpaceCameraFrustum refills a caller's list with eight corners, near four first. It
 * can pull the far corners toward the near ones, widen the far rectangle and slide the near
 * corners forward, and ShadowsRenderer uses it for cascade bounds. GetWorldSpaceVertices returns a
 * new homogeneous list without the shift or widening.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ProjectionReporter : MonoBehaviour
{
    void Update()
    {
        // Draws with one-second lines, so each frame's lines overlap those of the previous frames
        // while the camera moves.
        DrawFrustum(GetComponent<Camera>().projectionMatrix, GetComponent<Camera>().worldToCameraMatrix);
    }

    public static void
    GetWorldSpaceCameraFrustum(List<Vector3> verts, Matrix4x4 PMatrix, Matrix4x4 WMatrix, float shift, float farDistancePercentage, float FovReducer)
    {
        // The list is cleared rather than reallocated so a caller can reuse one list;
        // ShadowsRenderer appends further points after this returns.
        verts.Clear();
        // near plane
        verts.Add(new Vector4(1, 1, -1));
        verts.Add(new Vector4(1, -1, -1));
        verts.Add(new Vector4(-1, -1, -1));
        verts.Add(new Vector4(-1, 1, -1));
        // far plane
        verts.Add(new Vector3(FovReducer, FovReducer, 1));
        verts.Add(new Vector3(FovReducer, -FovReducer, 1));
        verts.Add(new Vector3(-FovReducer, -FovReducer, 1));
        verts.Add(new Vector3(-FovReducer, FovReducer, 1));

        // Inverse view times inverse projection equals the inverse of projection times view, which
        // maps clip space to world space.
        Matrix4x4 FinalMatrix = WMatrix.inverse * PMatrix.inverse;

        for (int i = 0; i < verts.Count; i++)
        {
            Vector4 tempVec = FinalMatrix * new Vector4(verts[i].x, verts[i].y, verts[i].z, 1.0f);
            verts[i] = new Vector3(tempVec.x, tempVec.y, tempVec.z) / tempVec.w;
            // Far corner i pairs with near corner i - 4, which an earlier iteration has already
            // moved to world space.
            if (i > 3) // resize far plane

            {
                Vector3 dir = (verts[i] - verts[i - 4]);

                // Moves the far corner along the edge to the given fraction of its length: an edge
                // 1000 units long with 0.75 ends 750 units from the near corner. This reads the
                // near corner before the next line changes it, so swapping the two lines would
                // measure from the shifted point.
                verts[i] = dir * farDistancePercentage + verts[i - 4];
                // The shift is an absolute distance along the unit edge direction, not a fraction:
                // shift 50 moves the near corner 50 units toward the far one whatever the edge
                // length.
                verts[i - 4] = dir.normalized * shift + verts[i - 4];
            }
        }
    }

    static public List<Vector4>
    GetWorldSpaceVertices(Matrix4x4 PMatrix, Matrix4x4 WMatrix, float farDistancePercentage)
    {
        List<Vector4> verts = new List<Vector4>();

        // near plane
        verts.Add(new Vector4(1, 1, -1,1));
        verts.Add(new Vector4(1, -1, -1, 1));
        verts.Add(new Vector4(-1, -1, -1, 1));
        verts.Add(new Vector4(-1, 1, -1, 1));
        // far plane
        verts.Add(new Vector4(1, 1, 1, 1));
        verts.Add(new Vector4(1, -1, 1, 1));
        verts.Add(new Vector4(-1, -1, 1, 1));
        verts.Add(new Vector4(-1, 1, 1, 1));

        Matrix4x4 FinalMatrix = WMatrix.inverse * PMatrix.inverse;

        for (int i = 0; i < verts.Count; i++)
        {
            Vector4 tempVec = FinalMatrix * verts[i];
            tempVec.x/= tempVec.w;
            tempVec.y /= tempVec.w;
            tempVec.z /= tempVec.w;
            // Sets w to 1 after the divide, giving points usable with 4x4 matrices.
            tempVec.w /= tempVec.w;
            if (i > 3) // resize far plane
            {
                // Lerps from the already converted near corner toward the far one, as
                // GetWorldSpaceCameraFrustum does, but with no shift of the near corners.
                tempVec = (tempVec - verts[i - 4])*farDistancePercentage+ verts[i - 4];
                tempVec.w = 1;
            }
            verts[i] = tempVec;
        }
        return verts;
    }
	static public void 
	DrawFrustum(Matrix4x4 PMatrix, Matrix4x4 WMatrix) 
	{
        // Each list holds segment endpoints in pairs, with entries 2i and 2i + 1 forming segment
        // i. The lists cover the four edges of the near rectangle, the four of the far one, and
        // four lines joining matching corners.
        List<Vector4> clipSpaceNear = new List<Vector4>();
        List<Vector4> clipSpaceFar = new List<Vector4>();
        List<Vector4> clipSpaceConnect = new List<Vector4>();
        //NEAR
        clipSpaceNear.Add(new Vector4(1, 1, -1,1));
        clipSpaceNear.Add(new Vector4(1, -1, -1, 1));
        clipSpaceNear.Add(new Vector4(1, -1, -1, 1));
        clipSpaceNear.Add(new Vector4(-1, -1, -1, 1));
        clipSpaceNear.Add(new Vector4(-1, -1, -1, 1));
        clipSpaceNear.Add(new Vector4(-1, 1, -1, 1));
        clipSpaceNear.Add(new Vector4(-1, 1, -1, 1));
        clipSpaceNear.Add(new Vector4(1, 1, -1, 1));
        //FAR
        clipSpaceFar.Add(new Vector4(1, 1, 1, 1));
        clipSpaceFar.Add(new Vector4(1, -1, 1, 1));
        clipSpaceFar.Add(new Vector4(1, -1, 1, 1));
        clipSpaceFar.Add(new Vector4(-1, -1, 1, 1));
        clipSpaceFar.Add(new Vector4(-1, -1, 1, 1));
        clipSpaceFar.Add(new Vector4(-1, 1, 1, 1));
        clipSpaceFar.Add(new Vector4(-1, 1, 1, 1));
        clipSpaceFar.Add(new Vector4(1, 1, 1, 1));
        //CONNECT
        clipSpaceConnect.Add(new Vector4(1, 1, 1, 1));
        clipSpaceConnect.Add(new Vector4(1, 1, -1, 1));
        clipSpaceConnect.Add(new Vector4(1, -1, 1, 1));
        clipSpaceConnect.Add(new Vector4(1, -1, -1, 1));
        clipSpaceConnect.Add(new Vector4(-1, -1, 1, 1));
        clipSpaceConnect.Add(new Vector4(-1, -1, -1, 1));
        clipSpaceConnect.Add(new Vector4(-1, 1, 1, 1));
        clipSpaceConnect.Add(new Vector4(-1, 1, -1, 1));

        Matrix4x4 FinalMatrix = WMatrix.inverse * PMatrix.inverse;

        //draw near 
        for (int i = 0; i < 4; i++)
        {
            // Debug.DrawLine takes Vector3, so w is dropped after the divide.
            Vector4 v1 = FinalMatrix * clipSpaceNear[i * 2];
            v1.x /= v1.w;
            v1.y /= v1.w;
            v1.z /= v1.w;
            v1.w /= v1.w;

            Vector4 v2 = FinalMatrix * clipSpaceNear[i * 2 + 1];
            v2.x /= v2.w;
            v2.y /= v2.w;
            v2.z /= v2.w;
            v2.w /= v2.w;

            // Near edges draw red, far edges blue and joining edges green, each for one second.
            Debug.DrawLine(v1, v2, Color.red, 1);
        }
        //draw far
        for (int i = 0; i < 4; i++)
        {
            Vector4 v1 = FinalMatrix * clipSpaceFar[i * 2];
            v1.x /= v1.w;
            v1.y /= v1.w;
            v1.z /= v1.w;
            v1.w /= v1.w;

            Vector4 v2 = FinalMatrix * clipSpaceFar[i * 2 + 1];
            v2.x /= v2.w;
            v2.y /= v2.w;
            v2.z /= v2.w;
            v2.w /= v2.w;

            Debug.DrawLine(v1, v2, Color.blue, 1);
        }
        //draw connection
        for (int i = 0; i < 4; i++)
		{
            Vector4 v1 = FinalMatrix * clipSpaceConnect[i * 2];
			v1.x /= v1.w;
			v1.y /= v1.w;
			v1.z /= v1.w;
			v1.w /= v1.w;

            Vector4 v2 = FinalMatrix * clipSpaceConnect[i * 2 + 1];
			v2.x /= v2.w;
			v2.y /= v2.w;
			v2.z /= v2.w;
			v2.w /= v2.w;

			Debug.DrawLine(v1, v2,Color.green, 1);
		}
    }
}
