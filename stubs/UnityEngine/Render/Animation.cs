// Stand-in for UnityEngine.Animator, AvatarIKGoal, HumanBodyBones, Animation (with its legacy clips) and Light (Unity 4): parameters are kept; a clip sets its end state.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public enum HumanBodyBones
    {
        LeftFoot, RightFoot, Spine, Chest
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> m_params = new Dictionary<string, object>();
        Animator m_paramsOwner;

        void set(string name, object value)
        {
            // Instantiate copies fields: a clone gets its own parameter table on its first write
            if (!ReferenceEquals(m_paramsOwner, this)) { m_params = new Dictionary<string, object>(m_params); m_paramsOwner = this; }
            m_params[name] = value;
        }

        public void SetFloat(string name, float value) => set(name, value);
        public void SetBool(string name, bool value) => set(name, value);

        // The avatar maps a humanoid bone to the descendant transform named like the bone.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
                if (t.name == humanBoneId.ToString()) return t;
            return null;
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
    }

    internal struct Keyframe
    {
        internal float time, value;
        internal Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        internal Keyframe[] keys;
        internal AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }

    // A legacy clip: curves on the object (relativePath "") or a descendant. Only GameObject "m_IsActive" is animated here.
    public class AnimationClip : Object
    {
        internal List<(string path, System.Type type, string property, AnimationCurve curve)> m_curves = new();
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve) =>
            m_curves.Add((relativePath, type, propertyName, curve));
    }

    public class Animation : Behaviour
    {
        // A played clip ends at once: each curve takes its last key's value.
        Dictionary<string, AnimationClip> m_clips = new();
        public bool isPlaying => false;
        public void AddClip(AnimationClip clip, string newName) => m_clips[newName] = clip;
        public bool Play(string animation)
        {
            if (!m_clips.TryGetValue(animation ?? "", out AnimationClip clip)) return false;
            foreach (var c in clip.m_curves)
            {
                Transform t = c.path == "" ? transform : transform.Find(c.path);
                if (t != null && c.type == typeof(GameObject) && c.property == "m_IsActive")
                    t.gameObject.SetActive(c.curve.keys[c.curve.keys.Length - 1].value > 0.5f);
            }
            return true;
        }
    }

    public class Light : Behaviour { }
}
