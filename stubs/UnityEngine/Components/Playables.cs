// Stand-in for UnityEngine's Playables/Animations graph pieces: a graph that plays a clip into an Animator.
using UnityEngine.Playables;

namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        bool valid;
        public static PlayableGraph Create() => new PlayableGraph { valid = true };
        public bool IsValid() => valid;
        public void Destroy() => valid = false;
        public void Play() { }
    }
}

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable
    {
        internal AnimationClip clip;
        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip) => new AnimationClipPlayable { clip = clip };
    }

    public struct AnimationPlayableOutput
    {
        Animator target;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target) => new AnimationPlayableOutput { target = target };
        /// <summary>
        /// Starts an Animator state named like the clip at once; Unity plays nothing until
        /// graph.Play.
        /// </summary>
        public void SetSourcePlayable(AnimationClipPlayable playable) { if (target != null && playable.clip != null) target.Play(playable.clip.name); }
    }
}
