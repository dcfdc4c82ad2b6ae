// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX math types). Own code written from the callers in
// 001_TTDotNet, not the original. Direct3D conventions: row vectors (v * M), translation in M41-M43,
// left-handed view and projection. System.Numerics does the arithmetic; it is row-vector too.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using SN = System.Numerics;

namespace Microsoft.DirectX
{
    /// <summary>
    /// Vector2 in this stub has only its two fields and constructor, where the Managed DirectX
    /// Vector2 also has arithmetic such as Add, Length and Normalize.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float valueX, float valueY) { X = valueX; Y = valueY; }
    }

    /// <summary>X, Y and Z are public fields and the only instance fields (12 bytes), as in MDX.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float valueX, float valueY, float valueZ) { X = valueX; Y = valueY; Z = valueZ; }
        internal Vector3(SN.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal SN.Vector3 Num { get { return new SN.Vector3(X, Y, Z); } }

        public static Vector3 Empty { get { return new Vector3(); } }

        public float Length() { return Num.Length(); }
        public float LengthSq() { return Num.LengthSquared(); }
        public static float Length(Vector3 source) { return source.Length(); }
        public static float LengthSq(Vector3 source) { return source.LengthSq(); }

        /// <summary>Like D3DXVec3Normalize, a zero vector stays zero.</summary>
        public static Vector3 Normalize(Vector3 source)
        {
            float length = source.Length();
            return length == 0 ? new Vector3() : new Vector3(source.Num / length);
        }
        public void Normalize() { this = Normalize(this); }

        public void Multiply(float s) { X *= s; Y *= s; Z *= s; }
        public static Vector3 Multiply(Vector3 source, float f) { source.Multiply(f); return source; }
        public void Scale(float scalingFactor) { Multiply(scalingFactor); }
        public static Vector3 Scale(Vector3 source, float scalingFactor) { return Multiply(source, scalingFactor); }

        public static Vector3 Add(Vector3 left, Vector3 right) { return new Vector3(left.Num + right.Num); }
        public static Vector3 Subtract(Vector3 left, Vector3 right) { return new Vector3(left.Num - right.Num); }
        public static Vector3 Cross(Vector3 left, Vector3 right) { return new Vector3(SN.Vector3.Cross(left.Num, right.Num)); }
        public static float Dot(Vector3 left, Vector3 right) { return SN.Vector3.Dot(left.Num, right.Num); }
        public static Vector3 Lerp(Vector3 left, Vector3 right, float interpolater)
        {
            return new Vector3(SN.Vector3.Lerp(left.Num, right.Num, interpolater));
        }

        /// <summary>(x, y, z, 1) * M, divided by the resulting w (D3DXVec3TransformCoord).</summary>
        public static Vector3 TransformCoordinate(Vector3 source, Matrix sourceMatrix)
        {
            SN.Vector4 v = SN.Vector4.Transform(new SN.Vector4(source.Num, 1f), sourceMatrix.Num);
            return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
        }

        /// <summary>(x, y, z, 0) * M: the translation row is ignored (D3DXVec3TransformNormal).</summary>
        public static Vector3 TransformNormal(Vector3 source, Matrix sourceMatrix)
        {
            return new Vector3(SN.Vector3.TransformNormal(source.Num, sourceMatrix.Num));
        }

        public static Vector3 operator +(Vector3 left, Vector3 right) { return Add(left, right); }
        public static Vector3 operator -(Vector3 left, Vector3 right) { return Subtract(left, right); }
        public static Vector3 operator -(Vector3 vec) { return new Vector3(-vec.X, -vec.Y, -vec.Z); }
        public static Vector3 operator *(Vector3 left, float right) { return Multiply(left, right); }
        public static Vector3 operator *(float left, Vector3 right) { return Multiply(right, left); }
        public static bool operator ==(Vector3 left, Vector3 right) { return left.X == right.X && left.Y == right.Y && left.Z == right.Z; }
        public static bool operator !=(Vector3 left, Vector3 right) { return !(left == right); }
        public override bool Equals(object compare) { return compare is Vector3 && this == (Vector3)compare; }
        public override int GetHashCode() { return Num.GetHashCode(); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "X: {0} Y: {1} Z: {2}", X, Y, Z);
        }
    }

    /// <summary>Four floats, 16 bytes; Equals compares the values.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float valueX, float valueY, float valueZ, float valueW) { X = valueX; Y = valueY; Z = valueZ; W = valueW; }

        public static bool operator ==(Vector4 left, Vector4 right)
        {
            return left.X == right.X && left.Y == right.Y && left.Z == right.Z && left.W == right.W;
        }
        public static bool operator !=(Vector4 left, Vector4 right) { return !(left == right); }
        public override bool Equals(object compare) { return compare is Vector4 && this == (Vector4)compare; }
        public override int GetHashCode() { return new SN.Vector4(X, Y, Z, W).GetHashCode(); }
    }

    /// <summary>4x4 matrix with public fields M11..M44, row-major, for row vectors (v * M).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        internal Matrix(SN.Matrix4x4 m)
        {
            M11 = m.M11; M12 = m.M12; M13 = m.M13; M14 = m.M14;
            M21 = m.M21; M22 = m.M22; M23 = m.M23; M24 = m.M24;
            M31 = m.M31; M32 = m.M32; M33 = m.M33; M34 = m.M34;
            M41 = m.M41; M42 = m.M42; M43 = m.M43; M44 = m.M44;
        }

        internal SN.Matrix4x4 Num
        {
            get
            {
                return new SN.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24,
                    M31, M32, M33, M34, M41, M42, M43, M44);
            }
        }

        public static Matrix Identity { get { return new Matrix(SN.Matrix4x4.Identity); } }
        public static Matrix Zero { get { return new Matrix(); } }

        /// <summary>The inverse; a singular matrix gives NaNs (System.Numerics).</summary>
        public static Matrix Invert(Matrix source)
        {
            SN.Matrix4x4 result;
            SN.Matrix4x4.Invert(source.Num, out result);
            return new Matrix(result);
        }
        public void Invert() { this = Invert(this); }

        public static Matrix Transpose(Matrix source) { return new Matrix(SN.Matrix4x4.Transpose(source.Num)); }
        public static Matrix Multiply(Matrix left, Matrix right) { return new Matrix(left.Num * right.Num); }
        public void Multiply(Matrix source) { this = Multiply(this, source); }
        public static Matrix operator *(Matrix left, Matrix right) { return Multiply(left, right); }

        public static Matrix Scaling(float x, float y, float z) { return new Matrix(SN.Matrix4x4.CreateScale(x, y, z)); }
        public static Matrix Scaling(Vector3 v) { return Scaling(v.X, v.Y, v.Z); }
        public static Matrix Translation(float x, float y, float z) { return new Matrix(SN.Matrix4x4.CreateTranslation(x, y, z)); }
        public static Matrix Translation(Vector3 v) { return Translation(v.X, v.Y, v.Z); }
        public static Matrix RotationX(float angle) { return new Matrix(SN.Matrix4x4.CreateRotationX(angle)); }
        public static Matrix RotationY(float angle) { return new Matrix(SN.Matrix4x4.CreateRotationY(angle)); }
        public static Matrix RotationZ(float angle) { return new Matrix(SN.Matrix4x4.CreateRotationZ(angle)); }

        /// <summary>Roll about Z, then pitch about X, then yaw about Y (D3DXMatrixRotationYawPitchRoll).</summary>
        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
        {
            return new Matrix(SN.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll));
        }

        public static Matrix RotationAxis(Vector3 axisRotation, float angle)
        {
            return new Matrix(SN.Matrix4x4.CreateFromAxisAngle(SN.Vector3.Normalize(axisRotation.Num), angle));
        }

        /// <summary>Left-handed view matrix (D3DXMatrixLookAtLH): the eye looks down +Z.</summary>
        public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            SN.Vector3 eye = cameraPosition.Num;
            SN.Vector3 z = SN.Vector3.Normalize(cameraTarget.Num - eye);
            SN.Vector3 x = SN.Vector3.Normalize(SN.Vector3.Cross(cameraUpVector.Num, z));
            SN.Vector3 y = SN.Vector3.Cross(z, x);
            return new Matrix(new SN.Matrix4x4(
                x.X, y.X, z.X, 0,
                x.Y, y.Y, z.Y, 0,
                x.Z, y.Z, z.Z, 0,
                -SN.Vector3.Dot(x, eye), -SN.Vector3.Dot(y, eye), -SN.Vector3.Dot(z, eye), 1));
        }

        /// <summary>Left-handed perspective (D3DXMatrixPerspectiveFovLH): depth 0 at the near plane, 1 at the far.</summary>
        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float yScale = (float)(1 / Math.Tan(fieldOfViewY / 2));
            float depth = zfarPlane / (zfarPlane - znearPlane);
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = depth;
            m.M34 = 1;
            m.M43 = -znearPlane * depth;
            return m;
        }

        public static bool operator ==(Matrix left, Matrix right) { return left.Num == right.Num; }
        public static bool operator !=(Matrix left, Matrix right) { return !(left == right); }
        public override bool Equals(object compare) { return compare is Matrix && this == (Matrix)compare; }
        public override int GetHashCode() { return Num.GetHashCode(); }
        public override string ToString() { return Num.ToString(); }
    }
}
