// A stand-in for the Unity engine, which these machines lack: the value types that the game's
// scripts use, written from what they call.
namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator -(Vector3 a) => a * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 step = target - current;
            float distance = (float)System.Math.Sqrt(step.x * step.x + step.y * step.y + step.z * step.z);
            return distance <= maxDistanceDelta ? target : current + step * (maxDistanceDelta / distance);
        }
    }

    /// <summary>
    /// Holds its Euler angles in degrees; the default value is the identity.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity => new Quaternion();

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    /// <summary>
    /// The keys that GameController hands the shamans.
    /// </summary>
    public enum KeyCode { UpArrow, RightArrow, DownArrow, LeftArrow, W, D, S, A, U, K, J, H }
}
