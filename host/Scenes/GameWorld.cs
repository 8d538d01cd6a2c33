// The Game scene's world part (see GameScene.cs): the managers, the camera rig, the building with the player's flat
// and three tenants' flats, the player, the tenants, the street (bus, dealer, police, ambulance) and the player's
// things (worktable, phone, mailbox, poster slot), wired as the editor wires them.
// Layout: floor n at y = 4n; a stairwell at x in [-4, 0]; flats 8 wide to its right (x in [0, 8]) and left
// (x in [-12, -4]); the street on floor 0 left of the stairwell; everything on z = 0, the camera at z = -20.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class GameWorld
{
    const int Ignore = 2; // Unity's Ignore Raycast layer

    public static void Build(GameRefs refs)
    {
        Managers(refs);
        CameraRig();
        var global = Kit.Go("GlobalWaypoints").transform;
        Kit.Go("RecentNpcs");
        var floors = Kit.Go("Floors").transform;
        for (int i = 0; i < 5; i++)
        {
            At("Floor" + i, floors, new Vector3(-2, 4 * i, 0), "Floor");
            // The walkable floor slab a click lands on; its top lies a hair under the nav mesh, as a baked one lies over the floor.
            Box(At("ground" + i, floors, new Vector3(-2, 4 * i - 0.06f, 0)), Vector3.zero, new Vector3(40, 0.1f, 6));
        }
        // The foot of the stairs: walking into it with a pad offers the floors.
        var stairs = At("stairs", floors, new Vector3(-2, 1, 0));
        stairs.layer = Ignore;
        Box(stairs, Vector3.zero, new Vector3(1, 2, 4), true);
        stairs.With<FloorChangeArea>();

        var building = Kit.Go("Building").transform;
        var home = Flat(refs, building, "apartment_00", 0, 1, false);
        Flat(refs, building, "apartment_01", 1, 1, true);
        Flat(refs, building, "apartment_02", 1, -1, true);
        Flat(refs, building, "apartment_03", 2, 1, true);
        refs.Wardrobe = refs.Props["apartment_01/wardrobe"];
        PlayerHome(refs, home);
        Player(refs);
        Person(refs, "tenant_man", home.parent.parent.Find("flat_01"), new Vector3(1.5f, 0, 0), "tenant_actions", name: "disgasting"); // the worktable tutorial's tenant, by the name it expects
        Person(refs, "tenant_woman", home.parent.parent.Find("flat_02"), new Vector3(-1.5f, 0, 0), "calm_actions");
        refs.Candidate = Person(refs, "candidate", Kit.Go("RentCandidates").transform, new Vector3(-30, 0, 0), "calm_actions", settler: false);
        refs.Candidate.GetComponent<NavMeshAgent>().enabled = false;
        refs.Candidate.GetComponent<Collider>().enabled = false;
        refs.Candidate.gameObject.With<SaveLoadComponents>(c => c.ComponentsNames = new[] { "NavMeshAgent", "BoxCollider" }); // both on once he moves in
        Street(refs, global);
    }

    // ---------- helpers ----------

    static GameObject At(string name, Transform parent, Vector3 local, string tag = null)
    {
        var go = Kit.Go(name, parent);
        go.transform.localPosition = local;
        if (tag != null) go.tag = tag;
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false) =>
        go.AddComponent<BoxCollider>().Set(b => { b.center = center; b.size = size; b.isTrigger = trigger; });

    static T Set<T>(this T c, System.Action<T> set) { set(c); return c; }

    static GameObject Saved(GameObject go, string uid)
    {
        go.With<UniqueId>(u => u.UID = uid);
        return go;
    }

    static WayPoint Wp(Transform parent, string name, Vector3 local) => At(name, parent, local, "WayPoint").With<WayPoint>();

    static T Asset<T>(string name) where T : Object => Kit.Asset<T>(name);

    static void Private(object o, string field, object value) =>
        o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value);

    static ActionsList Actions(GameObject go, params string[] actions) =>
        go.With<ActionsList>(l => l.Actions = actions.Select(Asset<PlayerAction>).ToArray());

    /// <summary>An animator whose states play the skeleton's animations: idle, and walk while moving.</summary>
    static Animator Walker(GameObject go, params string[] extra)
    {
        var a = Kit.Animator(go, new[] { "state:i", "speed:f", "z_normal:f", "walk_state:i" }.Concat(extra).ToArray());
        var c = a.runtimeAnimatorController;
        c.states.Add(new RuntimeAnimatorController.State { name = "idle" });
        c.states.Add(new RuntimeAnimatorController.State { name = "walk" });
        c.transitions.Add(new RuntimeAnimatorController.Transition { from = "idle", to = "walk", conditions = { new RuntimeAnimatorController.Condition { parameter = "speed", mode = RuntimeAnimatorController.ConditionMode.Greater, threshold = 0.1f } } });
        c.transitions.Add(new RuntimeAnimatorController.Transition { from = "walk", to = "idle", conditions = { new RuntimeAnimatorController.Condition { parameter = "speed", mode = RuntimeAnimatorController.ConditionMode.Less, threshold = 0.1f } } });
        return a;
    }

    /// <summary>A body that walks the nav mesh and sets off triggers: agent, kinematic body, trigger collider (what looks at its feet is not blocked by it), voice.</summary>
    static GameObject Body(GameObject go, float speed)
    {
        go.With<NavMeshAgent>(a => { a.speed = speed; a.stoppingDistance = 0.1f; });
        go.With<Rigidbody>();
        Box(go, new Vector3(0, 0.9f, 0), new Vector3(0.5f, 1.8f, 0.5f), true);
        go.With<AudioSource>(s => s.playOnAwake = false);
        return go;
    }

    static Npc Person(GameRefs refs, string data, Transform parent, Vector3 local, string actions, string tag = "NPC", bool settler = true, bool disableAfter = false, string name = null)
    {
        var go = Saved(Body(At(name ?? data, parent, local, tag), 1.5f), "npc_" + data);
        var anchor = At("Anchor", go.transform, new Vector3(0, 2, 0)).transform;
        Walker(At("visual", go.transform, Vector3.zero));
        Wp(go.transform, "near_" + data, new Vector3(0.8f, 0, 0));
        var npc = go.With<Npc>(n =>
        {
            n.Data = Asset<NPCData>(data);
            n.ActionsList = Asset<NPCActionsData>(actions);
            n.Anchor = anchor;
            n.SpriteMoodGood = Resources.Load<Sprite>("mood_good");
            n.SpriteMoodBad = Resources.Load<Sprite>("mood_bad");
            n.Settler = settler;
            n.DisableAfter = disableAfter;
        });
        return refs.Npcs[data] = npc;
    }

    static SearchableProps Prop(GameRefs refs, Transform parent, string flat, string settings, Vector3 local, Vector3 size, string waypoint, params string[] actions)
    {
        var go = Saved(At(settings, parent, local, "Props"), flat + "_" + settings); // the tag a pad's InteractionArea looks for
        Box(go, Vector3.zero, size);
        Actions(go, actions);
        At("gui_point", go.transform, new Vector3(0, size.y / 2 + 0.3f, 0));
        if (waypoint != null) Wp(go.transform, waypoint, new Vector3(0, -local.y, -size.z / 2 - 0.1f)); // in front of it, not inside
        var p = go.With<SearchableProps>(s => s.m_Settings = Asset<PropsSettings>(settings));
        return refs.Props[flat + "/" + settings] = p;
    }

    /// <summary>A dark zone: the renderer's box mesh and its material; its "light_zone" children are the lit parts.</summary>
    static GameObject DarkZone(string name, Transform parent, Vector3 local, Vector3 size)
    {
        var go = At(name, parent, local);
        go.layer = Ignore; // a veil over the flat, not a thing to click (a door's zone sets its own layer)
        Box(go, Vector3.zero, size, true);
        go.With<MeshFilter>(f => f.sharedMesh = Resources.Load<Mesh>("cube"));
        go.With<MeshRenderer>(r => r.sharedMaterial = Resources.Load<Material>("dark_zone"));
        go.With<DarkZoneController>();
        return go;
    }

    // ---------- managers and camera ----------

    static void Managers(GameRefs refs)
    {
        Saved(Kit.Go("TimeManager"), "time_manager").With<TimeManager>();
        Saved(Kit.Go("Funds"), "funds").With<Funds>();
        Kit.Go("Level").With<Level>();
        Saved(Kit.Go("Dossier"), "dossier").With<Dossier>();
        Saved(Kit.Go("ReportChecker"), "report_checker").With<ReportChecker>();
        Saved(Kit.Go("BillChecker"), "bill_checker").With<BillChecker>(b => b.Window = refs.Bill);
        Saved(Kit.Go("NPCRespawnController"), "npc_respawn").With<NPCRespawnController>();
        Kit.Go("NightController").With<NightController>(n => n.m_Animator = Kit.Animator(n.gameObject, "day:b"));
        Kit.Go("GamepadCameraController").With<GamepadCameraController>();

        // The ending controller keeps itself across scenes with its fade (a "FadeIn" clip) and the family cutscene.
        var end = Saved(Kit.Go("EndGameController"), "end_game_controller");
        var canvas = Kit.Canvas("fade", end.transform, 20).gameObject;
        var fade = Kit.Animator(Kit.Image(canvas.transform, "fade_image").gameObject, "fade_in", "fade_out");
        fade.runtimeAnimatorController.states.Add(new RuntimeAnimatorController.State { name = "FadeIn", motion = new AnimationClip { name = "FadeIn", length = 1f } });
        var family = Kit.Animator(Kit.Ui("family_death", canvas.transform, false), "Member:i");
        family.updateMode = AnimatorUpdateMode.UnscaledTime; // the cutscene plays while the clock is stopped; its clip's end event closes it
        family.gameObject.With<ClipEvent>(c => { c.Method = "FamilyMemberDeathFinish"; c.Argument = ""; c.Delay = 5f; c.Unscaled = true; });
        end.With<EndGameController>(e =>
        {
            e.FadeInAnimator = fade;
            e.FamilyDeathAnimator = family;
            e.FamilyDeathCutscene = Kit.Ui("family_cutscene", canvas.transform, false).With<RawImage>();
            e.Endings = new System.Collections.Generic.List<EndGame>
            {
                new EndGame { Name = "Family", Values = { new EndGame.EndGameValue { Id = 0 }, new EndGame.EndGameValue { Id = (EndGame.EndGameIds)2 } } },
                new EndGame { Name = "Career", Values = { new EndGame.EndGameValue { Id = (EndGame.EndGameIds)1 } } },
            };
        });
    }

    static void CameraRig()
    {
        var rig = Saved(Kit.Go("CameraRig"), "camera");
        // Two bounds, as the code reads them: the whole building, and the basement the camera is locked to.
        rig.AddComponent<BoxCollider2D>().Set(b => { b.size = new Vector2(120, 60); b.offset = new Vector2(-2, 8); });
        rig.AddComponent<BoxCollider2D>().Set(b => { b.size = new Vector2(60, 30); b.offset = new Vector2(-2, -6); });
        var cam = At("MainCamera", rig.transform, new Vector3(4, 1.5f, -20), "MainCamera");
        cam.With<Camera>();
        cam.With<DarkZoneRenderer>(d => d.LightMask = Resources.Load<Material>("light_mask"));
        cam.With<OutlineSpriteRenderer>();
        cam.With<Antialiasing>(); cam.With<VignetteAndChromaticAberration>(); cam.With<ScreenSpaceAmbientOcclusion>();
        cam.With<ScreenSpaceAmbientObscurance>(); cam.With<Bloom>();
        cam.With<QualityManager>();
        var flat = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
        rig.With<RTSCameraController>(r =>
        {
            r.CameraObj = cam.GetComponent<Camera>();
            r.ZMin = -30; r.ZMax = -12; r.ZMinLock = -10; r.ZoomPower = 2; r.DragSpeed = 10; r.SmoothTime = 0.3f; r.ScrollSpeed = 1;
            r.Curve = flat; r.CurveH = flat; r.CurveHTreshold = 100;
            r.LightZoneFocus = At("light_zone_focus", rig.transform, Vector3.zero);
            r.LockAnchor = At("basement_anchor", rig.transform, new Vector3(-2, -4, 0)).transform;
            r.BlockingMask = 1 << 5;
        });
    }

    // ---------- the building ----------

    /// <summary>
    /// A flat: its group holds the Apartment (named as its settings) and, beside it, its tenants. side = 1 for a flat
    /// right of the stairwell, -1 left of it: the door is on the stairwell's side.
    /// </summary>
    static Transform Flat(GameRefs refs, Transform building, string name, int floor, int side, bool tenants)
    {
        var settings = Asset<ApartmentSettings>(name);
        var group = At("flat_0" + settings.m_Number, building, new Vector3(side > 0 ? 4 : -8, 4 * floor, 0));
        var go = Saved(At(name, group.transform, Vector3.zero, "Apartment"), name);
        float wall = -4 * side;
        // Low enough that a body (1.8 high) walking the straight line between floors is never in two flats at once.
        Box(go, new Vector3(0, 1.05f, 0.75f), new Vector3(7, 2.1f, 4.5f), true);
        var t = go.transform;
        var props = At("Props", t, Vector3.zero);
        var flat = go.With<Apartment>(a =>
        {
            a.m_Settings = settings;
            a.m_RentWindow = refs.Rent;
            a.m_Props = props;
            a.AlwaysRented = a.AlwaysOpen = !tenants;
        });
        refs.Apartments.Add(flat);
        Wp(t, "wp_door", new Vector3(wall * 0.8f, 0, 0));

        // The door on the stairwell's wall: it swings open for whoever walks through.
        var doorGo = Saved(At("Door", t, new Vector3(wall, 1, 0), "Door"), name + "_door");
        Box(doorGo, new Vector3(0, 0, -0.5f), new Vector3(0.6f, 2, 4), true);
        doorGo.With<AudioSource>(s => s.playOnAwake = false);
        var mesh = At("DoorMesh", doorGo.transform, Vector3.zero);
        At("obstacle", mesh.transform, Vector3.zero).With<NavMeshObstacle>();
        var peep = At("PeepCone", doorGo.transform, new Vector3(side * 1.5f, 0, 0));
        peep.SetActive(false);
        Wp(doorGo.transform, "door_out", new Vector3(-side * 0.8f, -1, -0.5f));
        // Outside the door, under it: a cop waits there until the door he opens swings open (PoliceCall.OnDoorUpdate).
        Wp(doorGo.transform, "outside_way_point", new Vector3(wall * 0.25f, -1, 0));
        var door = doorGo.With<Door>(d => { d.DoorMesh = mesh.transform; d.PeepCone = peep; d.NavigationMask = 3 + settings.m_Number; d.CloseDelay = 1.5f; });
        // The number plate in front of the door: a world text in the flat's label, broken to the plate's width.
        var plate = At("plate", doorGo.transform, new Vector3(0, 1.2f, -2.5f)).With<TextMesh>().gameObject;
        plate.With<WrappedTextMesh>(w => w.m_LineLength = 10);
        Private(plate.With<LocalizedTextMesh>(), "Text", settings.m_Label);

        var labels = Kit.Canvas("labels", t).transform;
        flat.m_RentStripe = Kit.Image(labels, "rent_stripe");
        flat.m_RepairStripe = Kit.Image(labels, "repair_stripe");
        flat.m_Timer = Kit.Image(labels, "timer");
        flat.m_TimerText = Kit.Label(flat.m_Timer.transform, "text");

        if (!tenants)
        {
            go.layer = Ignore; // always open: clicks reach what is inside
            Prop(refs, props.transform, name, "shelf", new Vector3(2.5f, 1, 0), new Vector3(1.2f, 2, 2.4f), null, "search");
            return t;
        }
        Actions(doorGo, "unlock_door", "knock", "peep");
        door.DarkZone = DarkZone("DoorZone", t, new Vector3(wall * 0.8f, 1.5f, 1), new Vector3(1.2f, 3, 4)).With<DarkZoneGameplay>();
        var zone = DarkZone("DarkZone", t, new Vector3(side * 0.5f, 2, 1), new Vector3(6.4f, 4, 4));
        Prop(refs, props.transform, name, "sofa", new Vector3(side * 2, 0.5f, 0), new Vector3(2, 1, 1.6f), "wp_sofa", "search", "repair", "install_tap");
        Prop(refs, props.transform, name, "wardrobe", new Vector3(-side * 1, 1.25f, 0), new Vector3(1.2f, 2.5f, 1.6f), "wp_wardrobe", "search", "repair", "install_tap");
        var box = Prop(refs, t, name, "box", new Vector3(wall * 1.25f, 0.5f, 0), new Vector3(0.8f, 1, 2.4f), null, "search", "remove_box");
        box.name = "OutBox"; // out on the landing, by the door: a closed empty flat can't be entered
        flat.m_OutBox = box;
        flat.m_Blackmail = At("Blackmail", t, new Vector3(wall * 0.5f, 0, -0.5f));
        Wp(flat.m_Blackmail.transform, "wp_blackmail", Vector3.zero);
        flat.m_Blackmail.SetActive(false);

        // A spy camera's place under the ceiling; its level 0 lights the flat's dark zone and sees who is in it.
        var spot = Saved(At("CameraSpot", t, new Vector3(side * 3, 3.5f, 0), "Camera"), name + "_camera");
        Box(spot, Vector3.zero, new Vector3(0.5f, 0.5f, 2.6f));
        spot.With<AudioSource>(s => s.playOnAwake = false);
        Actions(spot, "install_camera", "uninstall_camera");
        Wp(spot.transform, "wp_camera", new Vector3(0, -3.5f, -0.6f)); // where the player stands to reach it
        var level = At("light_zone", zone.transform, Vector3.zero, "SpyCamera");
        level.With<MeshRenderer>();
        level.layer = Ignore;
        Box(level, Vector3.zero, new Vector3(6.4f, 4, 4), true);
        level.SetActive(false);
        spot.With<CameraDeviceController>(c => c.CameraLevels = new[] { level });
        return t;
    }

    /// <summary>The player's own things: the worktable and the phone in the flat, the mailbox and a poster slot on the stairs.</summary>
    static void PlayerHome(GameRefs refs, Transform home)
    {
        var worktable = refs.Worktable = At("worktable", home, new Vector3(-1, 0.75f, 0), "Props");
        Box(worktable, Vector3.zero, new Vector3(1.5f, 1.5f, 2.4f));
        Actions(worktable, "open_worktable");

        // The phone is an Npc the player talks to; it stands apart from the flat so that it is nobody's tenant.
        var stuff = Kit.Go("PlayerStuff", home.parent);
        var phone = Person(refs, "phone", stuff.transform, new Vector3(-3, 1.2f, 0), "no_actions", settler: false);
        phone.gameObject.With<SpyPhone>();
        Actions(phone.gameObject, "callphone");
        Kit.Animator(phone.transform.Find("visual").gameObject, "state:i", "speed:f", "z_normal:f");
        refs.Phone = phone.gameObject;

        var mailbox = At("Mailbox", null, new Vector3(-3.5f, 1, 0), "Props");
        Box(mailbox, Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f));
        Actions(mailbox, "open_mailbox");
        var indicator = Saved(At("new_mail", mailbox.transform, new Vector3(0, 0.6f, 0)), "new_mail");
        indicator.With<SaveLoadGameObject>(); // lit by the news, which comes once
        indicator.SetActive(false);
        refs.MailboxWindow(mailbox.transform);
        refs.Mailbox = Kit.Go("MailboxController").With<AudioSource>(s => s.playOnAwake = false).gameObject.With<MailboxController>(m =>
        {
            m.NewMailIndicator = indicator;
            m.Sounds = new[] { Asset<AudioClip>("mail_clip") };
        });

        var slot = Saved(At("PosterSlot", null, new Vector3(-2, 6, 1), "Poster"), "poster_slot");
        Box(slot, Vector3.zero, new Vector3(1.2f, 1.2f, 0.2f), true); // a trigger: what looks at it is not blocked by it
        Actions(slot, "add_poster", "remove_poster");
        Wp(slot.transform, "wp_poster", new Vector3(0, -2, -1));
        refs.Poster = slot.With<PosterController>(p => p.Content = At("Content", slot.transform, Vector3.zero));
    }

    static void Player(GameRefs refs)
    {
        var go = Saved(Body(At("Player", null, new Vector3(5, 0, 0), "Player"), 2f), "player");
        go.layer = Ignore; // his own clicks go through him
        var anchor = At("Anchor", go.transform, new Vector3(0, 1.5f, 0)).transform;
        var skin = At("Skeleton", go.transform, Vector3.zero);
        var ctrl = Walker(skin).runtimeAnimatorController;
        // Knocking at a door plays the skeleton's "knock", whose blows send the "vibration" event that shakes the pad.
        ctrl.states.Add(new RuntimeAnimatorController.State { name = "knock" });
        foreach (var (from, to, mode) in new[] { ("idle", "knock", RuntimeAnimatorController.ConditionMode.Equals), ("knock", "idle", RuntimeAnimatorController.ConditionMode.NotEqual) })
            ctrl.transitions.Add(new RuntimeAnimatorController.Transition { from = from, to = to, conditions = { new RuntimeAnimatorController.Condition { parameter = "state", mode = mode, threshold = (int)global::Player.ActivityState.KnockKnock } } });
        skin.With<SkeletonAnimation>(s => { s.skeletonDataAsset = Asset<SkeletonDataAsset>("player"); s.loop = true; s.AnimationName = "idle"; });
        skin.With<AnimationProxy>();
        skin.With<SpineVibrationProxy>();
        var points = At("WayPoints", go.transform, Vector3.zero).transform;
        Wp(points, "near_player_left", new Vector3(-0.8f, 0, 0));
        Wp(points, "near_player_right", new Vector3(0.8f, 0, 0));
        var avatar = new Texture2D(64, 64, TextureFormat.RGBA32, false) { name = "player_avatar" };
        refs.Player = go.With<Player>(p =>
        {
            p.Avatar = Sprite.Create(avatar, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            p.Anchor = anchor;
            p.Mask = 1;
            p.BlockingMask = 1 << 5;
            p.Pause = refs.PauseToggle;
            p.FixedZ = true;
            p.NormalSpeed = 2; p.RunSpeed = 4;
            p.AchievementThief = "THIEF"; p.AchievementDeadMan = "DEAD_MAN";
        });
        for (int i = 0; i < refs.FloorButtons.Length; i++) Kit.On(refs.FloorButtons[i].onClick, refs.Player.MoveToFloor, i);
        // The D-pad picks the next object from the player's own place on.
        GameObject.Find("GamepadCameraController").GetComponent<GamepadCameraController>().m_SelectedObject = go.transform;
    }

    // ---------- the street ----------

    static PoliceCar Car(string name, Vector3 from, Vector3 stop, Vector3 to)
    {
        var go = At(name, null, from);
        go.With<NavMeshAgent>(a => a.speed = 8);
        var street = Kit.Go(name + "_route").transform;
        return go.With<PoliceCar>(c =>
        {
            c.m_Animator = Kit.Animator(At("visual", go.transform, Vector3.zero), "next");
            c.m_StartWayPoint = At("start", street, from).transform;
            c.m_StopWayPoint = At("stop", street, stop).transform;
            c.m_EndWayPoint = At("end", street, to).transform;
        });
    }

    static void Street(GameRefs refs, Transform global)
    {
        var street = Kit.Go("Street").transform;
        Wp(global, "street_spot", new Vector3(-10, 0, -1));

        // The bus brings new tenants and takes away those who leave: they wait at its stops.
        var line = Saved(At("BusLine", global, Vector3.zero), "bus_line");
        Wp(line.transform, "bus_stop", new Vector3(-14, 0, -1.5f));
        Wp(line.transform, "bus_stop", new Vector3(-15, 0, -1.5f));
        var bus = At("Bus", street, new Vector3(-40, 0, -3));
        line.With<BusLineController>(b =>
        {
            b.StartPoint = Wp(street, "bus_start", new Vector3(-40, 0, -3));
            b.StopPoint = Wp(street, "bus_halt", new Vector3(-14, 0, -3));
            b.FinishPoint = Wp(street, "bus_finish", new Vector3(30, 0, -3));
            b.LeavePoint = Wp(street, "bus_leave", new Vector3(-13, 0, -1.5f));
            b.Bus = bus.transform;
            b.BusAnimation = Kit.Animator(bus, "next");
        });

        var dealer = Person(refs, "Fat_Dealer", street, new Vector3(-9, 0, -0.5f), "no_actions", settler: false);
        dealer.gameObject.With<Dealer>();

        // Where the cops and the doctor get back into their cars, and where an arrested tenant is led.
        foreach (var x in new[] { -18.5f, -17.5f }) Wp(global, "police_car", new Vector3(x, 0, -1.5f));
        Wp(global, "ambulance", new Vector3(-21, 0, -1.5f));
        var police = Saved(Kit.Go("Police"), "police");
        var cops = new[] { "cop_1", "cop_2" }.Select(c => Person(refs, c, police.transform, new Vector3(-17, 0, -1), "no_actions", "Cop", true, true)).ToArray();
        police.With<Police>(p =>
        {
            p.PoliceWaypoint = Wp(street, "police_point", new Vector3(-17, 0, -1));
            p.PlayerWaypoint = Wp(street, "player_escort_point", new Vector3(-17.5f, 0, -1));
            p.Cops = cops;
            p.Car = Car("PoliceCar", new Vector3(-40, 0, -3), new Vector3(-18, 0, -3), new Vector3(30, 0, -3));
            p.CopOpenDoorAction = Asset<NPCAction>("cop_open_door");
            p.CopSearchAction = Asset<NPCAction>("cop_search");
            p.CopFindAction = Asset<NPCAction>("cop_find");
            p.CopBeatAction = Asset<NPCAction>("cop_beat");
            p.CopKickAction = Asset<NPCAction>("cop_kick");
            p.CopGotoCarAction = Asset<NPCAction>("cop_goto_car");
            p.NpcEscortAction = Asset<NPCAction>("npc_escort");
            p.CopRemoveBody = Asset<NPCAction>("cop_remove_body");
            p.CopPenaltyNpc = Asset<NPCAction>("cop_penalty_npc");
            p.CopPenaltyKickNpc = Asset<NPCAction>("cop_penalty_kick_npc");
            p.CopBeatPlayerAction = Asset<NPCAction>("cop_beat_player");
            p.CopOffencePlayerAction = Asset<NPCAction>("cop_offence_player");
            p.CopArrestOnlyAction = Asset<NPCAction>("cop_arrest_only");
            p.PlayerEscortAction = Asset<PlayerAction>("player_escort");
        });

        var medic = Saved(Kit.Go("Paramedic"), "paramedic");
        var doctor = Person(refs, "doctor", medic.transform, new Vector3(-20, 0, -1), "no_actions", "Paramedic", true, true);
        var paramedic = medic.With<Paramedic>();
        Private(paramedic, "m_CarWaypoint", Wp(street, "ambulance_point", new Vector3(-20, 0, -1)));
        Private(paramedic, "m_Doctors", new[] { doctor });
        Private(paramedic, "m_Car", Car("Ambulance", new Vector3(-40, 0, -3), new Vector3(-21, 0, -3), new Vector3(30, 0, -3)));
        Private(paramedic, "m_OpenDoorAction", Asset<NPCAction>("medic_open_door"));
        Private(paramedic, "m_SanitationAction", Asset<NPCAction>("medic_sanitation"));
        Private(paramedic, "m_GotoCarAction", Asset<NPCAction>("medic_goto_car"));
        Private(paramedic, "m_BloodTestAction", Asset<NPCSocialAction>("blood_test"));
    }
}
