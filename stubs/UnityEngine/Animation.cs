// Stand-in for Unity's engine (not Unity): legacy animation timing (clips with a name and a length,
// no poses) and the animator's bools and states.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        ClampForever = 8
    }

    public enum PlayMode
    {
        StopAll = 4
    }

    /// <summary>
    /// A blank clip: only its name and length, the art is missing.
    /// </summary>
    public class AnimationClip : Object
    {
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    public class AnimationState
    {
        internal bool playing;

        internal AnimationState(float length)
        {
            this.length = length;
            speed = 1;
            wrapMode = WrapMode.Once;
        }

        public float length { get; private set; }

        public float speed { get; set; }

        public float time { get; set; }

        public WrapMode wrapMode { get; set; }

        /// <summary>
        /// At its end (0 when it runs back) Once stops and ClampForever holds.
        /// </summary>
        internal void Advance(float deltaTime)
        {
            time += deltaTime * speed;
            if (time >= 0 && time < length)
            {
                return;
            }

            if (wrapMode == WrapMode.ClampForever)
            {
                time = Mathf.Clamp(time, 0, length);
            }
            else
            {
                playing = false;
                time = 0;
            }
        }
    }

    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>
        /// The state of the clip of that name, or null.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return states.TryGetValue(name, out state) ? state : null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states[newName] = new AnimationState(clip.length);
        }

        /// <summary>
        /// Stops the other clips and plays this one from its start.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            var played = this[animation];
            if (played == null)
            {
                return false;
            }

            foreach (var state in states.Values)
            {
                state.playing = false;
                state.time = 0;
            }

            played.playing = true;
            return true;
        }

        private void Update()
        {
            foreach (var state in states.Values.Where(s => s.playing))
            {
                state.Advance(Time.deltaTime);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string state;

        internal AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        public bool IsName(string name)
        {
            return state == name;
        }
    }

    /// <summary>
    /// Bools by name. Its controller is in state "Open" while the "IsOpen" bool is true and
    /// "Closed" otherwise; the state follows the bool on the animator's next update, which runs
    /// while the game is paused too.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private string state = "Closed";

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state);
        }

        private void Update()
        {
            state = GetBool("IsOpen") ? "Open" : "Closed";
        }
    }
}
