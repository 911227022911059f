// Stand-in for Unity's event system (UnityEngine.EventSystems): UIBehaviour, the base of every UI component.
namespace UnityEngine.EventSystems
{
    /// <summary>The engine finds these messages by reflection; they are protected virtual so subclasses override them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
