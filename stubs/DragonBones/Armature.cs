// Stand-in for the DragonBones runtime (DragonBones): armature, slots, bones and the world clock,
// built from the placeholder data file Resources/DragonBones/armatures.json (no art, no meshes).
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace DragonBones
{
    public class Armature : IAnimatable
    {
        public bool flipX;
        public Animation animation;
        internal UnityArmatureComponent proxy;
        readonly Dictionary<string, Slot> _slots = new Dictionary<string, Slot>();
        readonly Dictionary<string, Bone> _bones = new Dictionary<string, Bone>();

        public WorldClock clock { get; set; }

        public Slot GetSlot(string name)
        {
            Slot s;
            return _slots.TryGetValue(name, out s) ? s : null;
        }

        public Bone GetBone(string name)
        {
            Bone b;
            return _bones.TryGetValue(name, out b) ? b : null;
        }

        public void AdvanceTime(float passedTime)
        {
            animation.AdvanceTime(passedTime);
        }

        /// <summary>
        /// A new armature from the data, or null when the data has no armature of that name. Each
        /// slot holds, per skin and camp ("" or "D"), the displays skin_slot_01 .. skin_slot_NN
        /// (NN = the data's levels), the names GUnit and UIUpgrade_Avatar look up; display 0 shows.
        /// </summary>
        internal static Armature Create(string armatureName)
        {
            ArmatureData data;
            if (!ArmatureData.all.TryGetValue(armatureName, out data)) return null;
            var a = new Armature();
            foreach (var slotName in data.slots)
            {
                var s = new UnitySlot();
                foreach (var skin in data.skins)
                    foreach (var camp in new[] { "", "D" })
                        for (int lv = 1; lv <= data.levels; lv++)
                            s._displayDatas.Add(new DisplayData { name = skin + camp + "_" + slotName + "_" + lv.ToString("00") });
                a._slots[slotName] = s;
            }
            foreach (var boneName in data.bones) a._bones[boneName] = new Bone();
            a.animation = new Animation(a, data.animations);
            return a;
        }
    }

    public class DisplayData
    {
        public string name;
    }

    public abstract class Slot
    {
        /// <summary>-1 shows nothing.</summary>
        public int displayIndex;
        public readonly List<DisplayData> _displayDatas = new List<DisplayData>();
    }

    public class UnitySlot : Slot
    {
    }

    public class Bone
    {
        /// <summary>The animation-independent pose offset (rotation in radians).</summary>
        public readonly BoneOffset offset = new BoneOffset();
    }

    /// <summary>A bone's offset pose (the runtime's own type for it is not named here).</summary>
    public class BoneOffset
    {
        public float rotation;
    }

    /// <summary>
    /// Advances every armature on the frame loop by Time.deltaTime; armatures whose component is
    /// destroyed are dropped, those whose component is disabled or inactive wait.
    /// </summary>
    public class WorldClock
    {
        public static readonly WorldClock clock = new WorldClock();
        readonly List<Armature> _armatures = new List<Armature>();

        static WorldClock()
        {
            EngineLoop.onLateTick += () => clock.AdvanceTime(Time.deltaTime);
            EngineLoop.onReset += () => clock._armatures.Clear();
        }

        public void Add(Armature armature)
        {
            if (_armatures.Contains(armature)) return;
            _armatures.Add(armature);
            armature.clock = this;
        }

        public void Remove(Armature armature)
        {
            _armatures.Remove(armature);
            armature.clock = null;
        }

        public void AdvanceTime(float passedTime)
        {
            foreach (var a in _armatures.ToArray())
            {
                if (a.proxy == null) { Remove(a); continue; }
                if (a.proxy.enabled && a.proxy.gameObject.activeInHierarchy) a.AdvanceTime(passedTime);
            }
        }
    }

    /// <summary>
    /// The placeholder armature data file, read once: "armatures" by name, and "aliases" naming
    /// further armatures that use another's data.
    /// </summary>
    internal class ArmatureData
    {
        public List<string> slots = new List<string>();
        public List<string> bones = new List<string>();
        public List<string> skins = new List<string>();
        public int levels = 1;
        public List<AnimationData> animations = new List<AnimationData>();

        class File
        {
            public Dictionary<string, string> aliases = new Dictionary<string, string>();
            public Dictionary<string, ArmatureData> armatures = new Dictionary<string, ArmatureData>();
        }

        static Dictionary<string, ArmatureData> _all;
        internal static Dictionary<string, ArmatureData> all
        {
            get
            {
                if (_all != null) return _all;
                var text = Resources.Load<TextAsset>("DragonBones/armatures");
                if (text == null) Debug.LogError("DragonBones: Resources/DragonBones/armatures.json not found");
                var file = text != null ? JsonConvert.DeserializeObject<File>(text.text) : new File();
                _all = file.armatures;
                foreach (var kv in file.aliases) _all[kv.Key] = file.armatures[kv.Value];
                return _all;
            }
        }
    }

    internal class AnimationData
    {
        public string name;
        public float duration = 1;
        /// <summary>0 loops forever.</summary>
        public int playTimes;
        public List<FrameData> events = new List<FrameData>();
    }

    internal class FrameData
    {
        public float time;
        public string name;
        /// <summary>A sound event (SOUND_EVENT) rather than a frame event (FRAME_EVENT).</summary>
        public bool sound;
    }
}
