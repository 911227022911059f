/*
 * Enums, a struct and interfaces for the DragonBones animation runtime. They cover action,
 * fade-out, armature, blend, bounding-box, display, offset and sorting modes. The interfaces are
 * contracts for objects advanced by a WorldClock, for armature proxies that dispatch EventObject
 * events, and for a generic listener registry keyed by an event-type string. CombineMeshInfo
 * groups a proxy slot with a list of Unity CombineInstance entries and the slots they belong to.
 */
using System.Collections.Generic;

namespace DragonBones
{
    public enum ActionType
    {
        Play = 0,
        Frame = 10,
        Sound = 11,
    }

    public enum AnimationFadeOutMode
    {
        None = 0,
        SameLayer = 1,
        SameGroup = 2,
        SameLayerAndGroup = 3,
        All = 4,
        Single = 5,
    }

    public enum ArmatureType
    {
        /// <summary>
        /// None is -1 here and in BoundingBoxType and DisplayType, so the zero value still names a
        /// real kind and an unset value stays distinct from it.
        /// </summary>
        None = -1,
        Armature = 0,
        MovieClip = 1,
        Stage = 2,
    }

    public enum BlendMode
    {
        Normal = 0,
        Add = 1,
        Alpha = 2,
        Darken = 3,
        Difference = 4,
        Erase = 5,
        HardLight = 6,
        Invert = 7,
        Layer = 8,
        Lighten = 9,
        Multiply = 10,
        Overlay = 11,
        Screen = 12,
        Subtract = 13,
    }

    public enum BoundingBoxType
    {
        None = -1,
        Rectangle = 0,
        Ellipse = 1,
        Polygon = 2,
    }

    public struct CombineMeshInfo
    {
        public UnitySlot proxySlot;
        public List<UnityEngine.CombineInstance> combines;
        public List<UnitySlot> slots;
    }

    public enum DisplayType
    {
        None = -1,
        Image = 0,
        Armature = 1,
        Mesh = 2,
        BoundingBox = 3,
        Path = 4,
    }

    public interface IAnimatable
    {
        void AdvanceTime(float passedTime);
        WorldClock clock { get; set; }
    }

    public interface IArmatureProxy : IEventDispatcher<EventObject>
    {
        void DBInit(Armature armature);
        void DBClear();
        void DBUpdate();
        void Dispose(bool disposeProxy);
        Armature armature { get; }
        Animation animation { get; }
    }

    public interface IEventDispatcher<T>
    {
        bool HasDBEventListener(string type);
        void DispatchDBEvent(string type, T eventObject);
        void AddDBEventListener(string type, ListenerDelegate<T> listener);
        void RemoveDBEventListener(string type, ListenerDelegate<T> listener);
    }

    /// <summary>
    /// The listener also receives the type string, so one delegate can be registered for several
    /// event types and still tell them apart.
    /// </summary>
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public enum OffsetMode
    {
        None = 0,
        Additive = 1,
        Override = 2,
    }

    /// <summary>
    /// Left, Right, Top and Bottom are separate bits, so one code can combine a horizontal and a
    /// vertical side with OR; InSide (0) means no bit is set.
    /// </summary>
    internal enum OutCode
    {
        InSide = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
    }

    public enum SortingMode
    {
        SortByZ = 0,
        SortByOrder = 1,
    }
}
