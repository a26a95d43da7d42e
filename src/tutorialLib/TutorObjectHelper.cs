using UnityEngine;

namespace tutorialLib
{
    /// <summary>
    /// Marks a tutorial target (tag "TutorObject") that only counts once it has settled, e.g. after
    /// an appearing animation: Init starts the wait, IsReady turns true after initFrameTime seconds.
    /// </summary>
    public class TutorObjectHelper : MonoBehaviour
    {
        private float _readyTime = -1f;

        public bool IsReady
        {
            get { return _readyTime >= 0f && Time.time >= _readyTime; }
        }

        /// <summary>Only the first call starts the wait; later calls keep it.</summary>
        public void Init(float initFrameTime)
        {
            if (_readyTime < 0f)
                _readyTime = Time.time + initFrameTime;
        }
    }
}
