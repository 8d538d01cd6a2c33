using System;

// Groups quest actions and conditions in the editor's menu, e.g. "-> Npc".
[AttributeUsage(AttributeTargets.Class)]
public class TaggedProperty : Attribute
{
    public string Tag;

    public TaggedProperty(string tag)
    {
        Tag = tag;
    }
}
