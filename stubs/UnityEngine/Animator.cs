// Stand-in for UnityEngine (Unity's engine API): Animator keeping its parameters (bool, int, float,
// trigger) and the state last played; with no animation data, every state lasts one second of the
// stand-in clock (scaled by speed), so normalizedTime runs from the Play time. RuntimeAnimatorController
// and AnimationClip are blank holders (a blank controller holds one clip of that length). Also Input
// (the pointer position a host sets) and AndroidJavaClass (no Java VM here: creating one fails).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float normalized;

        public float normalizedTime
        {
            get { return normalized; }
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = Animator.stateLength;
    }

    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] _clips;

        public AnimationClip[] animationClips
        {
            get
            {
                if (_clips == null)
                {
                    _clips = new[] { new AnimationClip { name = name } };
                }
                return _clips;
            }
        }
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>How long every state lasts in the stand-in (seconds at speed 1).</summary>
        internal const float stateLength = 1f;

        [SerializeField]
        private RuntimeAnimatorController m_Controller;
        [SerializeField]
        private float m_Speed = 1f;

        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private int _stateHash;
        private string _stateName;
        private float _stateStartTime;
        private float _stateStartNormalized;
        private bool _inPlayback;
        private float _playbackNormalized;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        /// <summary>Stand-in only: the name given to the last Play (null when played by hash).</summary>
        public string currentStateName
        {
            get { return _stateName; }
        }

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            object v;
            return _parameters.TryGetValue(name, out v) && v is bool && (bool)v;
        }

        public void SetInteger(string name, int value)
        {
            _parameters[name] = value;
        }

        public int GetInteger(string name)
        {
            object v;
            return _parameters.TryGetValue(name, out v) && v is int ? (int)v : 0;
        }

        public void SetFloat(string name, float value)
        {
            _parameters[name] = value;
        }

        public float GetFloat(string name)
        {
            object v;
            return _parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f;
        }

        /// <summary>With no state machine here, a trigger stays set until ResetTrigger (GetBool reads it).</summary>
        public void SetTrigger(string name)
        {
            _parameters[name] = true;
        }

        public void ResetTrigger(string name)
        {
            _parameters[name] = false;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            play(stateName.GetHashCode(), stateName, normalizedTime);
        }

        /// <summary>A hash of 0 replays the current state.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            play(stateNameHash == 0 ? _stateHash : stateNameHash, stateNameHash == 0 ? _stateName : null, normalizedTime);
        }

        /// <summary>As Play, with the start given in seconds of the state (a state lasts one second here).</summary>
        public void PlayInFixedTime(int stateNameHash, int layer, float fixedTime)
        {
            Play(stateNameHash, layer, fixedTime / stateLength);
        }

        /// <summary>Playback mode: the state's time stands still until StopPlayback.</summary>
        public void StartPlayback()
        {
            _playbackNormalized = GetCurrentAnimatorStateInfo(0).normalizedTime;
            _inPlayback = true;
        }

        public void StopPlayback()
        {
            if (_inPlayback)
            {
                _inPlayback = false;
                play(_stateHash, _stateName, _playbackNormalized);
            }
        }

        private void play(int hash, string name, float normalizedTime)
        {
            _stateHash = hash;
            _stateName = name;
            _stateStartTime = Time.time;
            _stateStartNormalized = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var running = _stateStartNormalized + (Time.time - _stateStartTime) * m_Speed / stateLength;
            return new AnimatorStateInfo { normalized = _inPlayback ? _playbackNormalized : running };
        }
    }

    /// <summary>The pointer position, as a host sets it (stand-in: settable).</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    /// <summary>No Java VM in the stand-in: creating a Java class fails, as it does off Android.</summary>
    public class AndroidJavaObject
    {
        protected AndroidJavaObject()
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw new UnityException("AndroidJavaObject: no Java VM in the stand-in.");
        }

        public T GetStatic<T>(string fieldName)
        {
            throw new UnityException("AndroidJavaObject: no Java VM in the stand-in.");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new UnityException("AndroidJavaClass " + className + ": no Java VM in the stand-in.");
        }
    }
}
