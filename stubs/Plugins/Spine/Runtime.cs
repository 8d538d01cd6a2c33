// Stand-in for the Spine C# runtime (an old one, with the (AnimationState, int, Event) event delegate): skeleton
// data read from Spine's JSON export (bones, slots, default-skin attachments, events, animations), a skeleton and
// an animation state that keeps the current animation's time and raises its events as the time passes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[0];
        public int Count => Items.Length;
        internal ExposedList(IEnumerable<T> items) { Items = items.ToArray(); }
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BoneData { internal string m_Name; }
    public class Bone { internal readonly BoneData m_Data; internal Bone(BoneData data) { m_Data = data; } }

    public abstract class Attachment
    {
        public string Name { get; }
        protected Attachment(string name) { Name = name; }
    }
    public class RegionAttachment : Attachment { public object RendererObject { get; set; } public RegionAttachment(string name) : base(name) { } }
    public class MeshAttachment : Attachment { public object RendererObject { get; set; } public MeshAttachment(string name) : base(name) { } }
    public class SkinnedMeshAttachment : Attachment { public object RendererObject { get; set; } public SkinnedMeshAttachment(string name) : base(name) { } }
    public class AtlasPage { public object rendererObject; }
    public class AtlasRegion { public AtlasPage page; }

    public class Slot { public Attachment attachment; }

    public class EventData { public string Name { get; internal set; } }
    public class Event
    {
        public EventData Data { get; }
        internal Event(EventData data) { Data = data; }
    }

    public class Animation
    {
        public string name { get; internal set; }
        internal float m_Duration;
        internal List<(float time, EventData data)> m_Events = new List<(float, EventData)>();
    }

    public class SkeletonData
    {
        internal List<BoneData> m_Bones = new List<BoneData>();
        internal List<(string bone, Attachment setup)> m_Slots = new List<(string, Attachment)>();
        public ExposedList<Animation> Animations { get; internal set; }
        public BoneData FindBone(string boneName) => m_Bones.FirstOrDefault(b => b.m_Name == boneName);
        internal Animation FindAnimation(string animationName) => Animations.FirstOrDefault(a => a.name == animationName);

        internal static SkeletonData FromJson(string json)
        {
            var root = JObject.Parse(json);
            var data = new SkeletonData();
            foreach (var b in root["bones"] ?? new JArray()) data.m_Bones.Add(new BoneData { m_Name = (string)b["name"] });
            var skin = root["skins"]?["default"] as JObject;
            foreach (var s in root["slots"] ?? new JArray())
            {
                var att = (string)s["attachment"];
                var a = att == null ? null : skin?[(string)s["name"]]?[att];
                data.m_Slots.Add(((string)s["bone"], a == null ? null : NewAttachment(att, (string)a["type"] ?? "region")));
            }
            var events = ((root["events"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                .ToDictionary(p => p.Name, p => new EventData { Name = p.Name });
            data.Animations = new ExposedList<Animation>(((root["animations"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>()).Select(p => new Animation
            {
                name = p.Name,
                // The animation lasts until its last key, whatever the timeline.
                m_Duration = p.Value.SelectTokens("..time").Select(t => (float)t).DefaultIfEmpty(0f).Max(),
                m_Events = (p.Value["events"] ?? new JArray()).Select(e => ((float?)e["time"] ?? 0f, events[(string)e["name"]])).ToList(),
            }));
            return data;
        }

        static Attachment NewAttachment(string name, string type) => type switch
        {
            "mesh" => new MeshAttachment(name),
            "skinnedmesh" or "weightedmesh" => new SkinnedMeshAttachment(name),
            _ => new RegionAttachment(name),
        };
    }

    public class Skeleton
    {
        readonly List<Bone> m_Bones;
        public SkeletonData Data { get; }
        public ExposedList<Slot> drawOrder;
        public float Time { get; private set; }

        internal Skeleton(SkeletonData data)
        {
            Data = data;
            m_Bones = data.m_Bones.Select(b => new Bone(b)).ToList();
            drawOrder = new ExposedList<Slot>(data.m_Slots.Select(s => new Slot { attachment = s.setup }));
        }
        public Bone FindBone(string boneName) => m_Bones.FirstOrDefault(b => b.m_Data.m_Name == boneName);
        internal void Update(float delta) => Time += delta;
    }

    public class TrackEntry
    {
        internal Animation m_Animation;
        internal bool m_Loop, m_Started;
        public float Time { get; internal set; }
    }

    public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

    /// <summary>One track (0): setting an animation replaces the current one.</summary>
    public class AnimationState
    {
        readonly SkeletonData m_Data;
        TrackEntry m_Current;
        public event EventDelegate Event;
        internal AnimationState(SkeletonData data, AnimationState previous)
        {
            m_Data = data;
            Event = previous?.Event;
        }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex == 0 ? m_Current : null;
        internal void ClearTrack() => m_Current = null;
        internal void SetAnimation(string animationName, bool loop) => m_Current = new TrackEntry
        {
            m_Animation = m_Data.FindAnimation(animationName) ?? throw new ArgumentException("Animation not found: " + animationName),
            m_Loop = loop,
        };

        /// <summary>Moves the time on and raises the events passed, an event at 0 included when the animation starts.</summary>
        internal void Update(float delta)
        {
            var entry = m_Current;
            if (entry == null || delta <= 0f) return;
            var a = entry.m_Animation;
            float from = entry.m_Started ? entry.Time : -1f, to = entry.Time + delta;
            entry.m_Started = true;
            entry.Time = to;
            float d = a.m_Duration;
            if (!entry.m_Loop || d <= 0f) { Raise(entry, a, 0f, from, Math.Min(to, d)); return; }
            for (float start = Math.Max(0f, (float)Math.Floor(from / d) * d); start <= to && entry == m_Current; start += d)
                Raise(entry, a, start, from, to);
        }

        void Raise(TrackEntry entry, Animation a, float offset, float from, float to)
        {
            foreach (var (time, data) in a.m_Events.ToList())
                if (time + offset > from && time + offset <= to && entry == m_Current) Event?.Invoke(this, 0, new Spine.Event(data));
        }
    }
}
