// Stand-in for UnityEngine (Unity's engine API): the frame-label events an animation clip carries
// (AnimationEvents with a string parameter, forwarded to the view by the clip's receiver), which a
// placeholder prefab cannot hold as clip data. Put next to an Animator; "labels" lists, comma-separated,
// "label" entries, sent once the Animator has played one state length (Animator.stateLength seconds of
// the stand-in clock, scaled by its speed, not while disabled) since its object was enabled, and
// "state:label" entries, sent once a state of that name has played one state length since Play. A label
// goes to OnEnterFrameHandler(string) of every behaviour on this object and its parents.
using System.Reflection;

namespace UnityEngine
{
    public sealed class AnimationClipEvents : MonoBehaviour
    {
        public string labels;

        private float _played = -1f;
        private string _state;
        private float _stateTime;
        private bool _stateSent;

        private void OnEnable()
        {
            _played = 0f;
        }

        private void Update()
        {
            var animator = GetComponent<Animator>();
            if (!animator.enabled)
            {
                return;
            }
            var time = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            if (animator.currentStateName != _state || time < _stateTime)
            {
                _stateSent = false;
            }
            _state = animator.currentStateName;
            _stateTime = time;
            var sendPlain = _played >= 0f && (_played += Time.deltaTime * animator.speed) >= Animator.stateLength;
            var sendState = !_stateSent && _state != null && time >= 1f;
            if (sendPlain)
            {
                _played = -1f;
            }
            _stateSent |= sendState;
            foreach (var entry in labels.Split(','))
            {
                var parts = entry.Trim().Split(':');
                if (parts.Length == 1 ? sendPlain : sendState && parts[0] == _state)
                {
                    send(parts[parts.Length - 1]);
                }
            }
        }

        private void send(string label)
        {
            foreach (var receiver in GetComponentsInParent<MonoBehaviour>(true))
            {
                var handler = receiver.GetType().GetMethod("OnEnterFrameHandler", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
                if (handler != null)
                {
                    handler.Invoke(receiver, new object[] { label });
                }
            }
        }
    }
}
