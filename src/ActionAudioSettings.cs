/*
 * An asset that holds either a single ActionAudio or a tagged group, and resolves it to one sound
 * for a requested character tag.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;


public class ActionAudioSettings : BalanceObject {
    public ActionAudioBase Data = new ActionAudio();

    public ActionAudio GetActionAudio(ActionAudio.AudioTags type = ActionAudio.AudioTags.Any) {
        if (Data is GenderActionAudio) {
            var ga = Data as GenderActionAudio;

            foreach (ActionAudio action in ga.List) {
                // The first entry with null Tags matches any request, so specific variants must
                // come before a catch-all. An empty Tags list matches nothing. Any matches only
                // entries that list Any.
                if (action.Tags == null || action.Tags.Contains(type)) {
                    return action;
                }
            }

            return null;
        } else if (Data is ActionAudio) {
            return Data as ActionAudio;
        } else {
            return null;
        }
    }

    public string GetKey(ActionAudio.AudioTags type) {
        ActionAudio data = GetActionAudio(type);
        // Returns an empty string when no variant matches.
        return data != null ? data.Key : string.Empty;
    }
}
