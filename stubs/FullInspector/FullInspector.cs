// Stand-in for FullInspector: the BaseBehavior and BaseScriptableObject bases and the inspector attributes the game uses.
using System;
using UnityEngine;

namespace FullInspector
{
    // The engine stand-in serializes and restores the fields itself, so these bases only give the game its overridable messages.
    public class BaseBehavior : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class BaseScriptableObject : ScriptableObject
    {
        protected virtual void OnEnable() { }
        protected virtual void OnValidate() { }
    }

    public enum fiLogicalOperator { AND }

    public sealed class InspectorNameAttribute : Attribute { public InspectorNameAttribute(string displayName) { } }
    public sealed class InspectorRangeAttribute : Attribute { public InspectorRangeAttribute(float min, float max) { } }
    public sealed class InspectorHeaderAttribute : Attribute { public InspectorHeaderAttribute(string header) { } }
    public sealed class InspectorMarginAttribute : Attribute { public InspectorMarginAttribute(int margin) { } }
    public sealed class InspectorCommentAttribute : Attribute { public InspectorCommentAttribute(string comment) { } }
    public sealed class InspectorDisabledAttribute : Attribute { }
    public sealed class InspectorButtonAttribute : Attribute { }
    public sealed class NotSerializedAttribute : Attribute { }
    public sealed class InspectorHideIfAttribute : Attribute
    {
        public InspectorHideIfAttribute(string conditionalMemberName) { }
        public InspectorHideIfAttribute(fiLogicalOperator op, params string[] conditionalMemberNames) { }
    }
}
