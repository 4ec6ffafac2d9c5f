// Stand-in for UnityEngine's Animator: keeps its parameters and the state last played; no animation runs.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        (Animator owner, Dictionary<string, (AnimatorControllerParameterType type, object value)> values) own;
        internal string state;

        internal Dictionary<string, (AnimatorControllerParameterType type, object value)> values
            => ReferenceEquals(own.owner, this) ? own.values : (own = (this, new Dictionary<string, (AnimatorControllerParameterType, object)>())).values;

        /// <summary>
        /// This lists only parameters already given a value through one of the Set calls, with no
        /// defaults filled in, whereas Unity lists every parameter of the controller.
        /// </summary>
        public AnimatorControllerParameter[] parameters => values.Select(p => new AnimatorControllerParameter { name = p.Key, type = p.Value.type }).ToArray();

        void Set(string name, AnimatorControllerParameterType type, object value) => values[name] = (type, value);
        public void SetBool(string name, bool value) => Set(name, AnimatorControllerParameterType.Bool, value);
        public void SetFloat(string name, float value) => Set(name, AnimatorControllerParameterType.Float, value);
        public void SetInteger(string name, int value) => Set(name, AnimatorControllerParameterType.Int, value);
        public void SetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, true);
        public void ResetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, false);
        public void Play(string stateName) => state = stateName;
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public bool defaultBool { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
    }

    public class AnimationClip : Object { }
}
