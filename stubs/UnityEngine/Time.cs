// Stand-in for UnityEngine (Unity's engine API): Time, read from the stand-in clock that
// PlayerLoop.Frame() advances (no wall clock: a frame lasts PlayerLoop.deltaTime, and real time and
// game time are the same clock).
namespace UnityEngine
{
    public static class Time
    {
        private static double _time;
        private static float _deltaTime;
        private static int _frameCount;

        public static float time
        {
            get { return (float)_time; }
        }

        public static float deltaTime
        {
            get { return _deltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)_time; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)_time; }
        }

        public static int frameCount
        {
            get { return _frameCount; }
        }

        internal static void advance(float seconds)
        {
            _frameCount++;
            _deltaTime = seconds;
            _time += seconds;
        }

        internal static void reset()
        {
            _time = 0;
            _deltaTime = 0f;
            _frameCount = 0;
        }
    }
}
