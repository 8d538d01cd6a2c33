// The Game scene's quests part (see GameScene.cs): the QuestManager (with Directives, the save id and the
// FINISHEDn events) and under it one state machine per quest line, its states, transitions and start state.
// Each state's inspector data is the JSON below, read as the scene keeps it; "next" names the destination of
// each completion (one name serves all; none: the state listed after it, or the line's AutoFinish).
// Scene references and UnityEvent listeners are wired after it, as the editor does.
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviourMachine;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class GameQuests
{
    const string Tree = """
    {
      "main": [
        {"$type": "Quest", "stateName": "intro", "Header": "$25000", "Description": "$25001", "Giver": "tenant_man", "GiverFlag": true,
         "LoadDialogs": ["dialog_tenants", "dialog_quests"], "MoneyReward": 100,
         "ActivateActions": [{"$type": "SetNpcDialog", "NpcData": "tenant_man", "DialogId": "man_intro"}, {"$type": "BillForPlayer", "Description": "$25003", "Money": 100}],
         "Completions": [{"ChangeMoney": 100, "CompleteConditions": [{"$type": "DialogueCondition", "Id": "intro_done", "Description": "$25002"}]}],
         "CompleteActions": [{"$type": "SetNpcDialog", "NpcData": "tenant_man", "DialogId": "tenant_man"}, {"$type": "AddItemToInventory", "Item": "camera_lvl0"}]},
        {"$type": "Quest", "stateName": "spy", "Header": "$25010", "Description": "$25011",
         "Completions": [{"CompleteConditions": [{"$type": "InstallSpyDeviceCondition", "DeviceU": "camera_lvl0", "SettingsU": "apartment_01", "Description": "$25012"}]}]},
        {"$type": "Quest", "stateName": "dossier", "Header": "$25020", "Description": "$25021", "StateReward": 20, "Completions": [
          {"ChangeStatePoints": 20, "CompleteConditions": [{"$type": "FindInfoCondition", "DataU": "tenant_man", "ItemU": "vodka", "Description": "$25022"}]},
          {"ChangeStatePoints": 20, "CompleteConditions": [{"$type": "FindInfoCondition", "DataU": "tenant_man", "ActionU": "drink", "Description": "$25023"}]}]},
        {"$type": "Quest", "stateName": "report", "Header": "$25030", "Description": "$25031", "MoneyReward": 200, "Completions": [
          {"ChangeMoney": 200, "ChangeEndings": [{"Id": 1, "Value": 1}], "AchievementId": "INFORMER", "CompleteConditions": [{"$type": "SendReportCondition", "NpcDataU": "tenant_man", "ItemU": "vodka", "State": "Success", "Description": "$25032"}]},
          {"CompleteConditions": [{"$type": "SendReportCondition", "NpcDataU": "tenant_man", "State": "Fail", "Description": "$25033"}]},
          {"AchievementId": "BLACKMAILER", "CompleteConditions": [{"$type": "SendBlackmailCondition", "NpcDataU": "tenant_man", "Description": "$25034"}]}], "next": ["dir_2", "dir_2", "payday"]},
        {"$type": "Quest", "stateName": "payday", "Header": "$25035", "Description": "$25036",
         "Completions": [{"CompleteConditions": [{"$type": "GetToInventoryObjectCondition", "Item": "money_100", "Description": "$25036"}]}]},
        {"$type": "Directive", "stateName": "dir_2", "Text": "$25041", "MoneyPenalty": 100, "TrustPenalty": 0.1, "CancelDirectives": ["dir_1"],
         "ForbiddenObjects": [{"Object": "vodka"}, {"Object": "book"}], "ForbiddenActions": [{"Action": "drink"}],
         "MoodEffect": {"Sanguine": -5, "Phlegmatic": -5, "Holeric": -10, "Melancholic": -10}, "PatriotismEffect": {"Sanguine": 5, "Phlegmatic": 10}},
        {"$type": "Quest", "stateName": "verdict", "Header": "$25050", "Description": "$25051",
         "Completions": [{"CompleteConditions": [{"$type": "TimedOutCondition", "m_Time": {"seconds": 86400}, "Description": "$25052"}]}]},
        {"$type": "Quest", "stateName": "retire", "ActivateActions": [{"$type": "EndGameAction"}]}
      ],
      "days": [
        {"$type": "Quest", "stateName": "first_day", "Savable": false, "Header": "$27000", "Description": "$27001", "MoneyReward": 50,
         "Completions": [{"ChangeMoney": 50, "CompleteConditions": [{"$type": "BeginDayCondition", "Day": 2, "Description": "$27002"}]}]}
      ],
      "rules": [
        {"$type": "Directive", "stateName": "dir_1", "Text": "$25040", "MoneyPenalty": 50, "TrustPenalty": 0.1,
         "ForbiddenObjects": [{"Object": "vodka"}], "ForbiddenActions": [{"Action": "drink"}],
         "MoodEffect": {"Sanguine": -5, "Holeric": -10}, "PatriotismEffect": {"Phlegmatic": 5, "Melancholic": 5}}
      ],
      "flat": [
        {"$type": "Quest", "stateName": "repair", "Savable": false, "Header": "$25060", "Description": "$25061", "ActivateActions": [{"$type": "AddNpcForRent"}],
         "Completions": [{"CompleteConditions": [{"$type": "RepairApartmentCondition", "SettingsU": "apartment_03", "Description": "$25062"}]}]},
        {"$type": "Quest", "stateName": "rent", "Savable": false, "Header": "$25060", "Description": "$25061", "CompleteActions": [{"$type": "RemNpcFromRent"}],
         "Completions": [{"ChangeMoney": 50, "CompleteConditions": [{"$type": "RentApartmentCondition", "ApartmentU": "apartment_03", "Description": "$25063"}]}]},
        {"$type": "Quest", "stateName": "welcome", "Savable": false, "Header": "$25064", "Description": "$25065", "Giver": "candidate", "GiverFlag": true,
         "ActivateActions": [{"$type": "AddItemToInventory", "Item": "book"}, {"$type": "SetNpcDialog", "NpcData": "candidate", "DialogId": "candidate_welcome"}],
         "Completions": [{"CompleteConditions": [{"$type": "GiveFromInventoryObjectCondition", "Item": "book", "Description": "$25066"},
           {"$type": "TalkNpcCondition", "DataU": "candidate", "Type": "EndDialog", "Description": "$25067"}]}],
         "CompleteActions": [{"$type": "SetNpcDialog", "NpcData": "candidate", "DialogId": "candidate"}]}
      ],
      "market": [
        {"$type": "Quest", "stateName": "dealer", "Savable": false, "Header": "$25070", "Description": "$25071", "ActivateActions": [{"$type": "AddNpcSaleItem", "Item": "book", "CountU": 2}],
         "Completions": [{"CompleteConditions": [{"$type": "GetItemFromDealerCondition", "Item": "vodka", "Description": "$25072"}]}]},
        {"$type": "Quest", "stateName": "sell", "Savable": false, "Header": "$25070", "Description": "$25071",
         "Completions": [{"CompleteConditions": [{"$type": "SellItemToDealer", "Item": "book", "Description": "$25073"}]}]}
      ],
      "shop": [
        {"$type": "Quest", "stateName": "equipment", "Savable": false, "Header": "$25080", "Description": "$25085",
         "Completions": [{"CompleteConditions": [{"$type": "ItemInInventoryCondition", "Item": "camera_lvl0", "Count": 2, "Description": "$25081"}]}]},
        {"$type": "Quest", "stateName": "decor", "Savable": false, "Header": "$25082", "Description": "$25086", "Completions": [
          {"CompleteConditions": [{"$type": "AddPosterCondition", "ItemU": "poster", "Description": "$25083"}]},
          {"CompleteConditions": [{"$type": "BuyPropsCondition", "Description": "$25084"}]}]}
      ],
      "mail": [
        {"$type": "AutoInvoke", "stateName": "news"},
        {"$type": "Quest", "stateName": "letter", "Savable": false, "Header": "$25092", "Description": "$25093",
         "Completions": [{"CompleteConditions": [{"$type": "ReadMailCondition", "Description": "$25094"}]}]}
      ],
      "phone": [
        {"$type": "Quest", "stateName": "call", "Savable": false, "Header": "$25100", "Description": "$25101", "Giver": "phone", "GiverFlag": true, "LoadDialogs": ["dialog_phone"],
         "ActivateActions": [{"$type": "SetNpcDialog", "NpcData": "phone", "DialogId": "phone_call"}],
         "Completions": [{"CompleteConditions": [{"$type": "AnswerPhoneCondition", "Description": "$25102"}]}],
         "CompleteActions": [{"$type": "SetNpcDialog", "NpcData": "phone", "DialogId": "phone_orders"}]},
        {"$type": "Quest", "stateName": "orders", "Savable": false, "Completions": "order_raid order_arrest order_basement order_evict order_return order_curfew order_informer order_health order_plant order_break order_family order_telegrams order_parade order_flee order_confess order_bomb order_contract order_poison"},
        {"$type": "Quest", "stateName": "order_raid", "next": ["orders"], "ActivateActions": [{"$type": "StartGlobalSearch"},
          {"$type": "PoliceRemovePropsAction", "ApartmentSettings": "apartment_01", "PropsSettings": "wardrobe"}], "Completions": 3600},
        {"$type": "Quest", "stateName": "order_arrest", "next": ["orders"], "ActivateActions": [{"$type": "ArrestNpc", "NpcData": "tenant_man"}, {"$type": "PenaltyNpc", "Data": "tenant_woman", "Anim": "Kick"}],
         "Completions": [{"CompleteConditions": [{"$type": "ApartmentEmpty", "ApartmentSettings": "apartment_01"}]},
           {"CompleteConditions": [{"$type": "NpcDisabled", "NpcData": "tenant_man"}]}, {"CompleteConditions": [{"$type": "NpcDead", "NpcData": "tenant_man"}]},
           {"CompleteConditions": [{"$type": "TimedOutCondition", "m_Time": {"seconds": 86400}}]}]},
        {"$type": "Quest", "stateName": "order_basement", "next": ["orders"], "ActivateActions": [{"$type": "BasementLock"}], "Completions": 86400, "CompleteActions": [{"$type": "BasementUnlock"}]},
        {"$type": "Quest", "stateName": "order_evict", "next": ["orders"], "ActivateActions": [{"$type": "MoveoutApartment", "apartment": "apartment_02"}],
         "Completions": [{"CompleteConditions": [{"$type": "ApartmentEmpty", "ApartmentSettings": "apartment_02", "Description": "$25111"}]}]},
        {"$type": "Quest", "stateName": "order_return", "next": ["orders"], "ActivateActions": [{"$type": "MoveinNpc", "Candidate": "tenant_woman", "ApartmentU": "apartment_02", "Force": true}], "Completions": 600},
        {"$type": "Quest", "stateName": "order_curfew", "next": ["orders"], "ActivateActions": [{"$type": "SetGlobalAction", "Action": "go_home", "ExcludedNpcs": ["tenant_man"]},
          {"$type": "SetNpcAction", "NpcData": "tenant_man", "Action": "drink"}, {"$type": "HandleNpcAction", "Data": "tenant_woman", "Type": "Pause"}],
         "Completions": 7200, "CompleteActions": [{"$type": "HandleNpcAction", "Data": "tenant_woman", "Type": "Resume"}]},
        {"$type": "Quest", "stateName": "order_informer", "next": ["orders"], "ActivateActions": [{"$type": "ChangeNpcData", "From": "tenant_woman", "To": "tenant_woman_informer"}],
         "Completions": 86400, "CompleteActions": [{"$type": "ChangeNpcData", "From": "tenant_woman_informer", "To": "tenant_woman"}]},
        {"$type": "Quest", "stateName": "order_health", "Header": "$27815", "Description": "$27816", "next": ["orders"], "ActivateActions": [{"$type": "ParamedicSanitationAction"}, {"$type": "StartBloodTest"}],
         "Completions": [{"CompleteConditions": [{"$type": "BloodTestCondition", "Description": "$25110"}]}]},
        {"$type": "Quest", "stateName": "order_plant", "ActivateActions": [{"$type": "AddItemToInventory", "Item": "vodka"}], "next": ["order_find"],
         "Completions": [{"CompleteConditions": [{"$type": "PutItemToApartment", "ApartmentU": "apartment_01", "Item": "vodka", "Description": "$25112"}]}]},
        {"$type": "Quest", "stateName": "order_find", "ActivateActions": [{"$type": "AddItemToAppartment", "apartment": "apartment_01", "Item": "vodka"},
          {"$type": "AddItemsToNpcApartment", "Npc": "tenant_man", "Items": ["vodka"]}, {"$type": "AddItemToProps", "Item": "vodka"}], "next": ["order_seize"],
         "Completions": [{"CompleteConditions": [{"$type": "SearchApartmentCondition", "ApartmentU": "apartment_01", "Description": "$25113"},
           {"$type": "FindObjectCondition", "Item": "vodka", "Description": "$25114"}]}]},
        {"$type": "Quest", "stateName": "order_seize", "next": ["orders"], "Completions": [{"CompleteConditions": [{"$type": "TakeObjectCondition", "ItemU": "vodka", "Description": "$25115"}]}],
         "CompleteActions": [{"$type": "RemoveItemFromInventory", "Item": "vodka"}, {"$type": "RemoveItemFromApartment", "ApartmentSettings": "apartment_01", "Item": "vodka"},
           {"$type": "RemoveItemFromNpcApartment", "Npc": "tenant_man", "Item": "vodka"}]},
        {"$type": "Quest", "stateName": "order_break", "next": ["orders"], "ActivateActions": [{"$type": "BokeProps", "apartment": "apartment_01", "props": "wardrobe"}],
         "Completions": [{"CompleteConditions": [{"$type": "RepairPropsCondition", "ApartmentU": "apartment_01", "Description": "$25116"}]}]},
        {"$type": "Quest", "stateName": "order_family", "Header": "$25120", "Description": "$25121", "Savable": false, "next": ["orders", "order_death"], "Completions": [
          {"ChangeMoney": -1500, "ChangeEndings": [{"Id": 0, "Value": 1}], "CompleteConditions": [{"$type": "MoneyCondition", "VariableName": "family_debt", "Description": "$25122"}]},
          {"ChangeEndings": [{"Id": 2, "Value": 1}], "CompleteConditions": [{"$type": "TimedOutCondition", "m_Time": {"seconds": 43200}, "Description": "$25123"}]}]},
        {"$type": "Quest", "stateName": "order_death", "next": ["orders"], "ActivateActions": [{"$type": "FamilyDeath", "Member": "Son"}], "Completions": 60},
        {"$type": "AutoInvoke", "stateName": "order_telegrams"},
        {"$type": "Quest", "stateName": "telegrams_ordered", "Savable": false, "next": ["orders"], "ActivateActions": [{"$type": "SetNpcDialog", "NpcData": "phone", "DialogId": "phone_orders_sent"}], "Completions": 0},
        {"$type": "Quest", "stateName": "order_parade", "next": ["orders"], "ActivateActions": [{"$type": "SetAnimatorParams", "Params": {"crackle": "", "on": "true"}}, {"$type": "PlaySoundAction"},
          {"$type": "SetPlayerAction", "Action": "salute"}, {"$type": "SetSkeletonData", "Data": "player_uniform"}],
         "Completions": 3600, "CompleteActions": [{"$type": "SetAnimatorParams", "Params": {"on": "false"}}, {"$type": "SetSkeletonData", "Data": "player"}]},
        {"$type": "Quest", "stateName": "order_flee", "ActivateActions": [{"$type": "NoMansSkyEnd"}]},
        {"$type": "Quest", "stateName": "order_confess", "ActivateActions": [{"$type": "ArrestPlayer"}]},
        {"$type": "Quest", "stateName": "order_bomb", "ActivateActions": [{"$type": "EndGameExplosion"}]},
        {"$type": "Quest", "stateName": "order_contract", "ActivateActions": [{"$type": "EndGameDlc", "Type": "Contract"}]},
        {"$type": "Quest", "stateName": "order_poison", "next": ["orders"], "ActivateActions": [{"$type": "SetNpcAction", "NpcData": "tenant_woman", "Action": "die"}], "Completions": 600}
      ],
      "ministry": [
        {"$type": "AutoInvoke", "stateName": "worktable"},
        {"$type": "Quest", "stateName": "duty", "Savable": false, "Header": "$27810", "Description": "$27811", "Completions": [
          {"CompleteConditions": [{"$type": "SendReportCondition", "State": "Success", "Description": "$27812"}]},
          {"CompleteConditions": [{"$type": "SendCharacteristicCondition", "Description": "$27813"}]},
          {"CompleteConditions": [{"$type": "SendBlackmailCondition", "Description": "$27814"}]}]}
      ]
    }
    """;

    public static void Build(GameRefs refs)
    {
        var root = Kit.Go("QuestManager");
        root.With<UniqueId>(u => u.UID = "quest_manager");
        refs.Quests = root.With<QuestManager>(q => q.Version = SaveLoadData.LAST_VERSION);
        root.With<Directives>();
        var serializer = AssetJson.Serializer();
        var states = new Dictionary<string, StateBehaviour>();
        int events = 0;
        foreach (var line in JObject.Parse(Tree).Properties())
        {
            var go = Kit.Go(line.Name, root.transform);
            var fsm = go.With<StateMachine>();
            var list = line.Value.Cast<JObject>().ToList();
            var made = list.Select(j =>
            {
                var s = (StateBehaviour)go.AddComponent(EngineLoop.FindType((string)j["$type"]));
                j.Remove("$type");
                if (j["Completions"] != null) j["Completions"] = Completions(j["Completions"], j);
                using (var r = j.CreateReader()) serializer.Populate(r, s);
                return states[s.stateName] = s;
            }).ToList();
            var end = go.With<AutoFinish>(a => a.stateName = "AutoFinish");
            for (int i = 0; i < made.Count; i++)
            {
                var next = list[i]["next"]?.Select(t => states[(string)t]).ToArray() ?? new[] { i + 1 < made.Count ? made[i + 1] : end };
                if (made[i] is Quest q)
                {
                    if (q.Header == "") q.ShowInLog = q.ShowInBook = false;
                    events = Math.Max(events, q.Completions.Length);
                    for (int k = 0; k < q.Completions.Length; k++)
                    {
                        q.Completions[k].id = "FINISHED" + (k + 1);
                        q.Completions[k].Show = true;
                        q.AddTransition(k + 1, next[Math.Min(k, next.Length - 1)]);
                    }
                }
                else made[i].AddTransition(GlobalBlackboard.FINISHED, next[0]);
            }
            fsm.startState = made[0];
            foreach (var s in go.GetComponents<StateBehaviour>()) s.enabled = s == fsm.startState;
        }
        root.With<Blackboard>(b => b.fsmEvents = Enumerable.Range(1, events).Select(i => new FsmEvent { name = "FINISHED" + i, id = i }).ToArray());
        Wire(refs, states, root.GetComponentsInChildren<Quest>(true));
    }

    // Shorthands of the JSON above: a number is one completion timed out after that many game seconds; a text is
    // one completion per dialogue id (`<<quest id>>`), each leading to the state of that name.
    static JToken Completions(JToken c, JObject state)
    {
        if (c.Type == JTokenType.Integer)
            return JArray.Parse("[{\"CompleteConditions\": [{\"$type\": \"TimedOutCondition\", \"m_Time\": {\"seconds\": " + c + "}}]}]");
        if (c.Type != JTokenType.String) return c;
        var ids = ((string)c).Split(' ');
        state["next"] = new JArray(ids);
        return new JArray(ids.Select(id => JObject.Parse("{\"CompleteConditions\": [{\"$type\": \"DialogueCondition\", \"Id\": \"" + id + "\"}]}")));
    }

    // The scene references and UnityEvent listeners of the states' data.
    static void Wire(GameRefs refs, Dictionary<string, StateBehaviour> states, Quest[] quests)
    {
        IEnumerable<T> Actions<T>() => quests.SelectMany(q => q.ActivateActions.Concat(q.CompleteActions)).OfType<T>();
        var candidates = new[] { refs.Candidate };
        foreach (var a in Actions<AddNpcForRent>()) a.Npc = candidates;
        foreach (var a in Actions<RemNpcFromRent>()) a.Npc = candidates;
        foreach (var a in Actions<AddItemToProps>()) a.Props = refs.Wardrobe;

        // A loudspeaker on the street for the parade: its light (animator "on", a "crackle" as it goes on; saved) and its anthem.
        var speaker = Kit.Go("Loudspeaker");
        speaker.transform.position = new Vector3(-6, 2, 0);
        var anthem = speaker.With<AudioSource>(s => { s.clip = Resources.Load<AudioClip>("anthem"); s.enabled = false; });
        var light = Kit.Animator(speaker, "crackle", "on:b");
        speaker.With<UniqueId>(u => u.UID = "loudspeaker");
        speaker.With<SaveLoadAnimator>();
        speaker.With<SaveLoadComponents>(c => c.ComponentsNames = new[] { "AudioSource" }); // the anthem's source, switched on by the parade
        foreach (var a in Actions<SetAnimatorParams>()) a.Animator = light;
        foreach (var a in Actions<PlaySoundAction>()) a.Audio = anthem;
        var skeleton = refs.Player.GetComponentInChildren<SkeletonAnimation>(true);
        foreach (var a in Actions<SetSkeletonData>()) a.Animation = skeleton;

        // The Ministry's standing duty: the worktable's tutorial from the start, ended by the first confirmed report.
        Kit.On(((AutoInvoke)states["worktable"]).Callback, refs.WorktableTutorial.StartTutorial);
        Kit.On(((Quest)states["duty"]).Completions[0].CompleteConditions[0].Callback, refs.WorktableTutorial.EndTutorial);
        var news = ((AutoInvoke)states["news"]).Callback;
        Kit.On(news, refs.MailPage.SetTitleFace, "$25090");
        Kit.On(news, refs.MailPage.SetTextFace, "$25091");
        Kit.On(news, refs.Mailbox.NewMail);
        Kit.On(news, refs.MailPage.SetTitleBack, "$27600");
        Kit.On(news, refs.MailPage.SetTextBack, "$27601");
        // The day's newspaper: the Image.overrideSprite setter with a sprite argument, as the editor offers it.
        UnityEditor.Events.UnityEventTools.AddObjectPersistentListener(news, (UnityEngine.Events.UnityAction<Sprite>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<Sprite>), refs.MailWindow.NewspaperImage, "set_overrideSprite"), Resources.Load<Sprite>("Newspapers/newspaper_1"));
        typeof(ReadMailCondition).GetField("Page").SetValue(((Quest)states["letter"]).Completions[0].CompleteConditions[0], refs.MailPage.gameObject);
        Kit.On(((AutoInvoke)states["order_telegrams"]).Callback, refs.Telegrams.Init);
        UnityEditor.Events.UnityEventTools.AddFloatPersistentListener(((Quest)states["order_family"]).Completions[1].CompleteConditions[0].Callback, refs.Music.MusicShift, 2f);
        UnityEditor.Events.UnityEventTools.AddFloatPersistentListener(((Quest)states["order_death"]).Completions[0].CompleteConditions[0].Callback, refs.Music.MusicUnshift, 2f);
    }
}
