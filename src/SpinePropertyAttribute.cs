/*
 * Property attributes that only store option strings for fields naming Spine slots, skins,
 * animations, bones or atlas regions. Each constructor copies its optional arguments onto public
 * fields, with empty strings by default. SpineBone also adds two static helpers that resolve a
 * bone name against a live skeleton or against skeleton data.
 */
using UnityEngine;

public class SpineSlot:PropertyAttribute {    
    public bool containsBoundingBoxes;
    public string startsWith = string.Empty;
    public string dataField = string.Empty;


    public SpineSlot (string startsWith="", string dataField="", bool containsBoundingBoxes=false) {
        this.startsWith = startsWith;
        this.dataField = dataField;
        this.containsBoundingBoxes = containsBoundingBoxes;
    }
}

public class SpineSkin : PropertyAttribute {    
    public string startsWith = string.Empty;
    public string dataField = string.Empty;

    public SpineSkin (string startsWith="", string dataField = "") {
        this.startsWith = startsWith;
        this.dataField = dataField;
    }
}

public class SpineAnimation : PropertyAttribute {    
    public string startsWith = string.Empty;
    public string dataField = string.Empty;

    public SpineAnimation (string startsWith="", string dataField = "") {
        this.startsWith = startsWith;
        this.dataField = dataField;
    }
}

public class SpineBone:PropertyAttribute {    
    public string startsWith = string.Empty;
    public string dataField = string.Empty;

    public SpineBone (string startsWith="", string dataField = "") {
        this.startsWith = startsWith;
        this.dataField = dataField;
    }

    /// <summary>
    /// Returns null while the renderer has no skeleton yet; otherwise it returns Spine's FindBone
    /// result, which is null for an unknown name.
    /// </summary>
    static public Spine.Bone GetBone (string boneName, SkeletonRenderer renderer) {
        if (renderer.skeleton == null)
            return null;

        return renderer.skeleton.FindBone(boneName);
    }

    static public Spine.BoneData GetBoneData (string boneName, SkeletonDataAsset skeletonDataAsset) {
        // Reads the data from the asset itself, so it works without an instantiated skeleton.
        var skeletondata = skeletonDataAsset.GetSkeletonData(true);
        return skeletondata.FindBone(boneName);
    }
}

/// <summary>
/// Takes no options; it only marks the field.
/// </summary>
public class SpineAtlasRegion : PropertyAttribute {}
