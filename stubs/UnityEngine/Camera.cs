// Stand-in for UnityEngine.Camera: no rendering; its pixel size is the screen's.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled);

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
    }
}
