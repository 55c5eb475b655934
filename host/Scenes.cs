// The start: builds the scenes the game loads by name, as the engine would from its scene files.
// Each scene places its named objects; one generic pass then fills every empty reference a scene
// would hold (a blank child with that component, arrays at the length the code indexes), and a
// short table sets the few values the code reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using SocketIO;

/// <summary>
/// Builds scene roots inactive, fills their empty references, wires click and slider handlers, sets
/// the values the code reads, then activates the roots.
/// </summary>
static class Scenes
{
    /// <summary>
    /// Set by Program before the first Build. SetValues reads Resources, Password, Store, Lang and
    /// the server addresses from it.
    /// </summary>
    public static Options Opt;
    /// <summary>
    /// Game and Engine tell game scripts from engine and library types when filling fields,
    /// resolving type names and walking base classes.
    /// </summary>
    static readonly Assembly Game = typeof(GameManager).Assembly, Engine = typeof(GameObject).Assembly;
    // Components a scene places by hand; a field of such a game type points at them.
    static readonly List<Component> Placed = new List<Component>();

    // Array lengths the code indexes (per fighter id 20, per missile id 17).
    static readonly Dictionary<string, int> Lengths = Table(
        "HangarManager.Fighters=20 HangarManager.PilotAnims=2 HangarMissile.Missiles=17 PlayerFighters.Fighters=20 " +
        "AbstractMissile.MissileModelsNear=17 AbstractMissile.MissileModelsFar=17 WidgetHome.iconPlaneSelectors=20 " +
        "WidgetShop.lblGoldPrices=7 WidgetShop.lblGoldAmounts=7 WidgetShop.lblGoldPreSales=7 WidgetShop.icnGoldSales=7 " +
        "WidgetShop.lblGoldSalePrcnts=7 WidgetShop.lblPackPrices=6 WidgetShop.lblPackPreSales=6 WidgetShop.icnPackSales=6 " +
        "WidgetShop.lblPackSalePrcnts=6 WidgetShop.icnPackSoldOuts=6 WidgetSetting.btnControls=4 GUIDailyRewardBig.lblRewards=5 " +
        "WidgetWheelOfFortune.WheelSections=10 WidgetStrikeBegin.Players=8 WidgetStrikeBegin.adjOnlinePlayerRows=4 " +
        "WidgetOperations.operationButtons=5 WidgetOperations.GreenIcons=5 PlayerFighter.CamDFCPoses=2 " +
        "WidgetEndlessSelectMission.MissionIcons=7 WidgetEndlessSelectMission.MissionButtons=7 WidgetOnlineSearch.Planes=8 " +
        "WidgetStrikeEnded.btnLeftRight=2 GUIHitmanager.HitEffects=4 WidgetStrike.lblScores=8 WidgetStrike.sprHealthes=4 " +
        "WidgetStrike.iconSupports=3 LastKillManager.CameraFOVAnimations=1 LastKillManager.CameraXAngleAnimations=1 " +
        "LastKillManager.CameraYAngleAnimations=1 AIFighter.Skins=3 LevelManager.MainTerrains=4 " +
        "AIAirForce.SparkPositions=2 PlayerFighter.PrimMissilePos=2 PlayerFighter.SecMissilePos=2 Player.SupportPositions=3");

    // Components a scene object carries beside the one a field names (by type or Type.Field).
    static readonly Dictionary<string, string[]> With = Table(
        "MenuWidget=UIPanel GUIAvatar=UISprite GUIThreeStateButton=UISprite GUIIconLock=UISprite GUIMissionIcon=UISprite " +
        "GUIRadar=UISprite GUITypeWrite=UILabel GUIInput=UIInput GUIMissionIndicator=UIWidget GUITarget=UIWidget " +
        "GUIMovRotScal=UIWidget GUIBloodFade=UITexture GUIHitEffect=UITexture,AudioSource GUIStrikeEndWings=Animator " +
        "Player=AudioSource,PlayerWeapons InputControls=Accelometer HangarCamera=Camera RealtimeManager=SocketIOComponent " +
        "ServerManager=Camera SpecialEffectSample=AudioSource TurretBullet=AudioSource WidgetRankUp=AudioSource " +
        "GUIScrollViewAdditional=UIScrollView SupportPosition=MeshRenderer TerrainNeighbors=Terrain " +
        "HangarFighter.PrimMissilesPos=MeshRenderer HangarFighter.SecondMissilesPos=MeshRenderer " +
        "PlayerFighter.PrimMissilePos=MeshRenderer PlayerFighter.SecMissilePos=MeshRenderer PlayerFighter.TurretPos=MeshRenderer",
        v => v.Split(','));

    // Child objects the code finds by name.
    static readonly Dictionary<string, string[]> Kids = Table(
        "MenuWidget=Top_Container,Left_Container,Right_Container,Bottom_Container,Center_Container,Main_Container,Back_Container " +
        "GUIOnOffToggle=On,Off GUIThreeStateButton=L,M,H", v => v.Replace('_', ' ').Split(','));

    // Templates the code copies as they are (prefabs): kept under an inactive holder so they do not run.
    static readonly HashSet<string> Prefabs = new HashSet<string>(("PlayerWeapons.PrimMissile PlayerWeapons.SecMissile " +
        "PlayerWeapons.SampleBullet AIForce.SampleMissile MuzzleFlashBot.SmokeObj").Split(' '));

    // Sections and popups whose widget is not named Widget{value}; BackSection / BackPopup after '>'.
    static readonly Dictionary<string, string> Widgets = Table(
        "Missiles=WidgetMissilesShowcase>Home Equipments=WidgetEquipmentsShowcase>Home Profile=WidgetSetting>Home " +
        "SelectMissionCareer=WidgetCareerSelectMission>Home SelectMissionEndless=WidgetEndlessSelectMission>Home " +
        "FreeHangarCam=WidgetFreeHangarCam>Home BuyFighter=WidgetBuyFighter>Home Wait4Spawn=WidgetWaiting4Spawn " +
        "StrikeEnd=WidgetStrikeEnded Spinwheel=WidgetWheelOfFortune DailyRewardPopup=WidgetDailyReward PauseMenu=WidgetPause " +
        "Pause_BuyAmmo=WidgetPauseAmmo>PauseMenu Pause_Setting=WidgetPauseSetting>PauseMenu", v => v);

    public static void Build(string scene)
    {
        // Components destroyed by an earlier scene compare equal to null, so removing them leaves
        // only live objects for Make to share.
        Placed.RemoveAll(c => c == null);
        var roots = new List<GameObject>();
        if (scene == "Loading")
        {
            // Each of these roots is named after the one component it carries.
            roots.Add(Root("Loading", "Loading"));
            roots.Add(Root("AndroidPlugin", "AndroidPlugin"));
            roots.Add(Root("FireBaseManager", "FireBaseManager"));
        }
        else if (scene == "GUI")
            roots.AddRange(BuildGUI());
        else if (scene == "Hangar")
        {
            roots.Add(Root("HangarCamera", "HangarCamera"));
            roots.Add(Root("HangarManager", "HangarManager"));
        }
        else if (scene.StartsWith("Level "))
        {
            roots.Add(Root("LevelManager", "LevelManager"));
            // "Level 3" gives LevelNo 3, because Substring(6) drops "Level ". Last() is the
            // manager Root has just added to Placed.
            Placed.OfType<LevelManager>().Last().LevelNo = int.Parse(scene.Substring(6));
        }
        else throw new Exception("no scene " + scene);

        // Each entry pairs a component with its nesting depth. Fill queues the components it
        // creates at one level deeper, so filling runs breadth-first.
        var work = new Queue<(Component, int)>();
        foreach (var r in roots)
            foreach (var c in r.GetComponentsInChildren<Component>(true)) work.Enqueue((c, 0));
        // The loop ends because Make stops creating new components past depth 6.
        while (work.Count > 0) { var (c, d) = work.Dequeue(); Fill(c, c, d, work); }
        // Wiring runs after filling, so children created by Fill under a handler's name are reused
        // as its buttons.
        foreach (var c in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true))) Wire(c);
        // Values are set last, because they rely on references that Fill has made.
        SetValues(roots);

        // The ServerManager's Awake starts the game and keeps the other main objects off until the
        // database is in.
        foreach (var r in roots.OrderBy(r => r.GetComponent<ServerManager>() == null))
            if (r.GetComponent<MainGameObject>() == null || r.GetComponent<MainGameObject>().MyKind == MainGameObject.KIND.ServerManager)
                r.SetActive(true);
    }

    static IEnumerable<GameObject> BuildGUI()
    {
        // The ServerManager root also carries PacketManager; each component listed here becomes
        // the shared instance for fields of its type.
        var server = Kept("ServerManager", MainGameObject.KIND.ServerManager, "ServerManager", "PacketManager");
        var gm = Kept("GameManager", MainGameObject.KIND.GameManager, "GameManager", "GameDic", "VideoADManager", "SoundManager",
            "IAPManager", "RealtimeManager", "OneSignalManager");
        var ui = Kept("UI Root", MainGameObject.KIND.UIManager, "GUIManager");
        Child(ui, "UICamera", "Camera");
        Child(ui, "GUITop", "GUITop");
        Child(ui, "GUILoadingAd", "GUILoadingAd");
        Child(ui, "GUIFreeTouch", "GUIFreeTouch");
        var input = Child(ui, "InputControls", "InputControls");
        Child(input, "LookTouch", "GUILookTouchPad");
        Child(input, "JoyTouch", "GUIMoveTouchPad");
        Child(ui, "Toast", "WidgetToast");
        var gui = ui.GetComponent<GUIManager>();
        var sections = new List<SectionStruct>();
        var popups = new List<PopupStruct>();
        // A section gets an entry only when a MenuWidget type with its widget name exists. Other
        // enum values are left out of SectionStructs.
        foreach (SECTION s in Enum.GetValues(typeof(SECTION)))
        {
            var w = WidgetFor(ui, s.ToString(), out string back);
            // The text after '>' in Widgets is parsed as the back section. For example, Missiles
            // gives WidgetMissilesShowcase, which goes back to Home.
            if (w != null) sections.Add(new SectionStruct { Name = s.ToString(), Section = s, SectionWidget = w, BackSection = back == null ? SECTION.None : (SECTION)Enum.Parse(typeof(SECTION), back) });
        }
        foreach (POPUP p in Enum.GetValues(typeof(POPUP)))
        {
            var w = WidgetFor(ui, p.ToString(), out string back);
            if (w != null) popups.Add(new PopupStruct { Name = p.ToString(), Popup = p, PopupWidget = w, BackPopup = back == null ? POPUP.None : (POPUP)Enum.Parse(typeof(POPUP), back) });
        }
        gui.SectionStructs = sections.ToArray();
        // An empty array rather than null, since this scene places no subsections.
        gui.SubSectionStructs = new SubSectionStruct[0];
        gui.PopupStructs = popups.ToArray();
        gui._UIRoot = ui.transform;
        // Scene objects no field names: the fire buttons and the setting switches.
        string[] fire = { "btnGun", "btnMissile", "btnSalvo", "btnSupport", "btnAntiMissile", "btnBrake" };
        // The fire buttons get SlotNo 1 to 6 in array order, btnGun 1 up to btnBrake 6.
        // Find("WidgetStrike") relies on the widget loop above having made that child.
        for (int i = 0; i < fire.Length; i++)
            Child(ui.transform.Find("WidgetStrike").gameObject, fire[i], "GUIUseMissile").GetComponent<GUIUseMissile>().SlotNo = i + 1;
        var cont = Child(ui.transform.Find("WidgetSetting").gameObject, "contSetting", "UIWidget");
        foreach (var (n, type, pref) in new[] { ("chkAudio", "GUIOnOffAudio", "Audio"), ("chkMusic", "GUIOnOffMusic", "Music"),
            ("btnGraphics", "GUIThreeStateGraphics", "Quality"), ("btnResolution", "GUIThreeStateResolution", "Graphics"),
            ("btnSensitivity", "GUIThreeStateSensitivity", "Sensitivity") })
        {
            // The switch types differ, so PrefName is set by reflection. Each switch receives the
            // preference key paired with it.
            var c = Child(cont, n, type).GetComponent(Type(type));
            c.GetType().GetField("PrefName").SetValue(c, pref);
        }

        var mission = Kept("MissionManager", MainGameObject.KIND.MissionManager, "MissionManager", "Missions");
        var strike = Kept("StrikeTimeParent", MainGameObject.KIND.StrikeTimeParent);
        Child(strike, "Player", "Player", "PlayerWeapons");
        foreach (var n in new[] { "SpecialEffects", "LastKillManager", "GUIFightingHUD", "GUIHitmanager", "GUIBloodFade", "RadioManager" })
            Child(strike, n, n);
        return new[] { server, gm, ui, mission, strike };
    }

    // A root that the game keeps across scenes and switches as a whole.
    static GameObject Kept(string name, MainGameObject.KIND kind, params string[] comps)
    {
        // MyKind lets Build tell the ServerManager root apart, so it activates that root and
        // leaves the others for it.
        var go = Root(name, "MainGameObject");
        go.GetComponent<MainGameObject>().MyKind = kind;
        // Each listed component is added to Placed, so any field of that game type elsewhere
        // points at it instead of at a fresh blank copy.
        foreach (var n in comps) Placed.Add(Add(go, Type(n)));
        return go;
    }

    static MenuWidget WidgetFor(GameObject ui, string value, out string back)
    {
        Widgets.TryGetValue(value, out string entry);
        // Unmapped values default to "Widget" plus the value, with no back target. For example,
        // Shop gives WidgetShop.
        var parts = (entry ?? "Widget" + value).Split('>');
        back = parts.Length > 1 ? parts[1] : null;
        var t = Game.GetType(parts[0]);
        // Returns null when no game type has that name or the type is not a MenuWidget, and the
        // caller then skips the entry.
        if (t == null || !typeof(MenuWidget).IsAssignableFrom(t)) return null;
        return (MenuWidget)Child(ui, parts[0], parts[0]).GetComponent(t);
    }

    // The values the code reads that a blank object would not have.
    static void SetValues(List<GameObject> roots)
    {
        // All components under the roots, inactive ones included.
        var all = roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToList();
        T One<T>() => all.OfType<T>().FirstOrDefault();
        foreach (var l in all.OfType<Loading>()) { l.FadeSpeed = 1; l.LoadDelay = 1; }
        foreach (var p in all.OfType<GUILookTouchPad>()) p.Smoothing = 1;
        // Degrees a fixed step per unit of stick or bank: a jet turns at about 50 degrees a second.
        foreach (var f in all.OfType<PlayerFighter>()) { f.RollChangeSpeed = 0.03f; f.PitchChangeSpeed = 1; }
        foreach (var w in all.OfType<WidgetPauseAmmo>())
            foreach (var s in new[] { w.sldTurret, w.sldMissile1, w.sldMissile2, w.sldSupport, w.sldAntiMissile }) s.value = 0;
        foreach (var e in all.OfType<GUINextWaveEffect>()) { e.SpeedMltplyr = 2; e.AmountMltplyr = 1; }
        foreach (var e in all.OfType<GUIKillEffect>()) { e.Duration = 2; e.AmountMltplyr = 1; }
        foreach (var w in all.OfType<PlayerWeapons>()) { w.SupportInterval = 10; w.AntMissileInterval = 3; }
        foreach (var m in all.OfType<AbstractMissile>()) m.gameObject.tag = "Missile";
        // The start button the info popup shows or hides is the one wired to its click.
        foreach (var w in all.OfType<WidgetEndlessInfo>()) w.btnStartOperation = w.transform.Find("btnStartMission").GetComponent<UIButton>();
        // Each alert shows a label with its text while it is on.
        foreach (var a in all.OfType<GUIMissileWarning>())
        {
            // The label sits on a child named lblAlert. Its text is chosen by the alert's object
            // name, and any name other than the first two gets the outside-area text.
            var l = Obj(a.gameObject, "lblAlert").AddComponent<UILabel>();
            l.text = a.name == "guiMissileAlert" ? "Missile alert" : a.name == "guiLowAltAlert" ? "Low altitude" : "Outside the area";
            a.wdgAll = new UIWidget[] { l };
        }
        // The results banner's clip shows its effect, then hands back to the results screen.
        foreach (var w in all.OfType<GUIStrikeEndWings>())
            w.GetComponent<Animator>().events.AddRange(new[] { new KeyValuePair<float, string>(1, "ShowEffect"), new KeyValuePair<float, string>(2, "AnimationFinished") });
        foreach (var l in all.OfType<LevelManager>()) { l.TerrainSize = 3000; l.MinAltitude = 300; l.MaxAltitude = 1500; }
        // A level's four terrains take the downloaded textures (Lv{n}-{p}): flat ground at 0, one layer each.
        foreach (var t in all.OfType<LevelManager>().SelectMany(l => l.MainTerrains)) t.terrainData = new TerrainData { terrainLayers = new[] { new TerrainLayer() } };
        var server = One<ServerManager>();
        // A ServerManager exists only in the GUI scene. Everything below relies on that scene's
        // roots.
        if (server != null)
        {
            server.CipherPassword = Opt.Password;
            // Text loads the named file from the Resources folder.
            server.CommonDBInfo = Text("CommonDB.info");
            var gm = One<GameManager>();
            gm.Version = Opt.Version;
            // The option text must match an enum member's name exactly, or Enum.Parse throws.
            gm.DebugMode = (DebugMODE)Enum.Parse(typeof(DebugMODE), Opt.Debug);
            var store = (EnumStores)Enum.Parse(typeof(EnumStores), Opt.Store);
            var dic = One<GameDic>();
            dic.EnumStoreSet = store;
            // A single store is built from the options. Its region is Global for GooglePlay and
            // Iran for every other store.
            dic.Stores.Add(new AppStore
            {
                StoreName = Opt.Store, EnumStore = store, DefaultEnumLang = (EnumLangs)Enum.Parse(typeof(EnumLangs), Opt.Lang),
                Region = store == EnumStores.GooglePlay ? MarketRegion.Global : MarketRegion.Iran,
                ProjectName = "aircombat", PortNo = "1", IpAddress = Opt.Server, Website = Opt.Website,
                RSAKey = "stand-in", IABIntent = "", IABPackage = "", ShowOnlyObjects = new GameObject[0],
                PrivacyPolicyURL = "http://" + Opt.Website + "/privacy.html"
            });
            // The language code follows "Dic" in the file name, so Dicen.txt gives "en". Files
            // whose code is not an EnumLangs member are skipped.
            foreach (var f in Directory.GetFiles(Opt.Resources, "Dic*.txt"))
            {
                string name = Path.GetFileNameWithoutExtension(f).Substring(3);
                if (!Enum.IsDefined(typeof(EnumLangs), name)) continue;
                var lang = Child(dic.gameObject, "Lang " + name, "GameLang").GetComponent<GameLang>();
                lang.EnumLang = (EnumLangs)Enum.Parse(typeof(EnumLangs), name);
                // Only "ar" and "ps" are set to right-to-left.
                lang.LangAlign = name == "ar" || name == "ps" ? GameLang.Alignment.RightToLeft : GameLang.Alignment.LeftToRight;
                lang.DicFile = Text(Path.GetFileName(f));
                // Each line of the file is one JSON list: static, dynamic, database and mission
                // texts, in that order. A file with fewer than four lines fails at lists[3].
                var lists = File.ReadAllText(f).Split('\n').Select(JsonConvert.DeserializeObject<List<GameLang.LangText>>).ToArray();
                (lang.StTexts, lang.DyTexts, lang.DBTexts, lang.MissionScripts) = (lists[0], lists[1], lists[2], lists[3]);
                dic.Langs.Add(lang);
            }
            One<SocketIOComponent>().url = Opt.Realtime;
            One<GUITop>().lblPlayerXp.text = "0";
            // The toast and the loading ad begin hidden.
            One<WidgetToast>().gameObject.SetActive(false);
            One<GUILoadingAd>().gameObject.SetActive(false);
            // Typed text reaches the labels the code reads through an input on them.
            foreach (var w in all.OfType<WidgetChangeName>())
            {
                // Text typed into the input is written into lblInput.
                w.txtInput.label = w.lblInput;
                // The shown name follows the typing (OK checks its length).
                var show = w.txtInput.gameObject.AddComponent<GUIInput>();
                show.ShowLable = w.lblName;
                // Every change to the input calls ShowText on the added GUIInput, which points at
                // lblName.
                w.txtInput.onChange.Add(new EventDelegate(show, "ShowText"));
            }
            // The avatar sample waits, off, in the avatar panel for its copies.
            foreach (var w in all.OfType<WidgetSetting>())
            {
                // SetParent with false keeps the sample's local placement inside the avatar panel.
                w.SampleSmallAvatar.transform.SetParent(w.contAvatar.transform, false);
                w.SampleSmallAvatar.gameObject.SetActive(false);
            }
            // Each wheel segment has its own prize label; the prize install button installs too.
            foreach (var w in all.OfType<WidgetWheelOfFortune>())
                for (int i = 0; i < w.WheelSections.Length; i++) w.WheelSections[i].lblValue = Obj(w.gameObject, "lblValue" + i).AddComponent<UILabel>();
            foreach (var w in all.OfType<WidgetOurGames>())
            {
                w.btnInstallPrize.onClick.Add(new EventDelegate(w, "btnInstall_Clicked"));
                w.lblInstall.transform.SetParent(w.btnInstallPrize.transform, false);
            }
            // The new fighter's back button goes back as the back key does.
            foreach (var w in all.OfType<WidgetBuyFighter>()) w.btnBack.onClick.Add(new EventDelegate(One<GUIManager>(), "GoBack"));
            // The ranking rows sit in their tab, a pool as large as the board the game asks for.
            foreach (var r in all.OfType<WidgetRanking>())
            {
                r.SampleTopPlayer.transform.SetParent(r.wdgLeaderBoard.transform, false);
                r.SampleTopWave.transform.SetParent(r.wdgTopWave.transform, false);
                // Both pools hold 100 rows.
                r.TopPlayerCnt = r.TopWaveCnt = 100;
            }
            // ToList fixes the label set before components are added. Only labels that no UIInput
            // already points at get an input of their own.
            foreach (var l in all.OfType<UILabel>().Where(l => l.name == "lblInput" || l.name == "lblUserIDRestore").ToList())
                if (!all.OfType<UIInput>().Any(i => i.label == l)) l.gameObject.AddComponent<UIInput>().label = l;
            var ops = One<WidgetOperations>().operationButtons;
            // Operation buttons get OperationUID 0 to 4 by array index.
            for (int i = 0; i < ops.Length; i++) ops[i].OperationUID = i;
            // The respawn buttons the widget shows and hides are the ones wired to its clicks.
            var spawn = One<WidgetWaiting4Spawn>();
            // Find assumes Wire has already made these buttons from the widget's click handlers.
            spawn.btnRespawnFree = spawn.transform.Find("btnSpawnedFree").GetComponent<UIButton>();
            spawn.btnRespawnPaid = spawn.transform.Find("btnSpawnedPaid").GetComponent<UIButton>();
        }
    }

    /// <summary>
    /// The asset's name drops only the last extension, so CommonDB.info is named CommonDB.
    /// </summary>
    static TextAsset Text(string file) => new TextAsset(File.ReadAllText(Path.Combine(Opt.Resources, file))) { name = Path.GetFileNameWithoutExtension(file) };

    // Fills the empty serialized fields of a game script as its scene would.
    // (Serializable game classes are filled the same way, their objects made under the owner.)
    static void Fill(object c, Component owner, int depth, Queue<(Component, int)> work)
    {
        // Only public instance fields are filled.
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields declared by engine or library classes are skipped, as are readonly fields and
            // fields marked NonSerialized.
            if (f.DeclaringType.Assembly != Game || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
            var ft = f.FieldType;
            var v = f.GetValue(c);
            // The key uses the declaring type, so a field inherited from a base class looks up the
            // base class name. A missile subclass therefore uses
            // AbstractMissile.MissileModelsNear.
            string key = f.DeclaringType.Name + "." + f.Name;
            // Arrays of references: an existing array is kept, a missing one gets the Lengths
            // entry (0 when not listed). Empty or destroyed slots are filled with objects named
            // after the field plus the index, such as Fighters0.
            if (ft.IsArray && !ft.GetElementType().IsValueType)
            {
                Lengths.TryGetValue(key, out int n);
                var a = (Array)v ?? Array.CreateInstance(ft.GetElementType(), n);
                for (int i = 0; i < a.Length; i++)
                    if (a.GetValue(i) is UnityEngine.Object e ? e == null : a.GetValue(i) == null)
                        a.SetValue(Make(ft.GetElementType(), f.Name + i, owner, key, depth, work), i);
                f.SetValue(c, a);
                continue;
            }
            // A destroyed Unity object counts as empty; any other value already present is left
            // untouched.
            if (v is UnityEngine.Object o ? o != null : v != null) continue;
            // Strings become empty, arrays of value types become empty arrays, and lists become
            // new empty lists.
            if (ft == typeof(string)) f.SetValue(c, "");
            else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
            else f.SetValue(c, Make(ft, f.Name, owner, key, depth, work));
        }
    }

    static object Make(Type t, string name, Component owner, string key, int depth, Queue<(Component, int)> work)
    {
        // A straight curve from (0, 0) to (1, 1).
        if (t == typeof(AnimationCurve)) return AnimationCurve.Linear(0, 0, 1, 1);
        // A child named like the field is reused first, so objects placed by hand and earlier
        // fills are shared.
        var named = owner.transform.Find(name);
        // GameObject fields get that child or a new empty one. Prefab keys are created under the
        // owner's inactive holder.
        if (t == typeof(GameObject)) return named?.gameObject ?? Obj(Prefabs.Contains(key) ? Holder(owner) : owner.gameObject, name);
        if (typeof(Component).IsAssignableFrom(t))
        {
            if (named?.GetComponent(t) != null) return named.GetComponent(t);
            // For game types, the first placed component that is an instance of the type,
            // subclasses included, is shared.
            var placed = t.Assembly == Game ? Placed.FirstOrDefault(t.IsInstanceOfType) : null;
            // Abstract types and anything deeper than 6 get the placed component, or null when
            // there is none, which ends chains of nested blanks.
            if (placed != null || t.IsAbstract || depth > 6) return placed;
            var go = Obj(Prefabs.Contains(key) ? Holder(owner) : owner.gameObject, name);
            // Every GameObject already has a Transform, so none is added.
            if (t != typeof(Transform)) Add(go, t);
            // Extra components keyed by Type.Field are added only to objects made for that field.
            if (With.TryGetValue(key, out var extra)) foreach (var e in extra) Add(go, Type(e));
            // All components of the new object are queued one level deeper so they get filled in
            // turn.
            foreach (var k in go.GetComponents<Component>()) work.Enqueue((k, depth + 1));
            return go.GetComponent(t);
        }
        // Serializable game classes are created and filled in place, down to depth 6.
        if (t.Assembly == Game && t.IsSerializable && t.IsClass && depth < 6)
        {
            var o = Activator.CreateInstance(t);
            Fill(o, owner, depth + 1, work);
            return o;
        }
        // Only non-abstract UnityEngine.Object types from the game or engine assemblies get a
        // blank asset; every other type stays null.
        if (t.Assembly != Game && t.Assembly != Engine || !typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsAbstract) return null;
        // A blank placeholder for missing art: the simplest constructor, given default arguments.
        var ctor = t.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).OrderBy(k => k.GetParameters().Length).FirstOrDefault();
        if (ctor == null) return null;
        // Value-type parameters get their default value and reference parameters get null.
        var asset = (UnityEngine.Object)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
        asset.name = name;
        return asset;
    }

    // Each *_Clicked method gets a button child of that name (the object itself for Clicked, Toggle and HideMessage).
    static void Wire(MonoBehaviour c)
    {
        // Only game scripts are wired.
        if (c.GetType().Assembly != Game) return;
        foreach (var m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
        {
            bool self = m.Name == "Clicked" || m.Name == "HideMessage" || m.Name == "Toggle";
            // Only parameterless void methods count. For btnStart_Clicked, the handler name minus
            // "_Clicked" gives the child btnStart.
            if (!m.Name.EndsWith("Clicked") && !self || m.GetParameters().Length > 0 || m.ReturnType != typeof(void)) continue;
            string name = self ? null : m.Name.Substring(0, m.Name.Length - "_Clicked".Length);
            var go = name == null ? c.gameObject : c.transform.Find(name)?.gameObject ?? Obj(c.gameObject, name);
            // An existing button is reused, so a handler is added to it rather than a second
            // button.
            var b = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
            b.onClick.Add(new EventDelegate(c, m.Name));
        }
        // Each *_Changed method runs when the slider of that name moves; else a SliderChanged method.
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // For each field, a method named field_Changed is preferred, then SliderChanged. The
            // delegate is added only when the field holds a UIProgressBar.
            var n = new[] { f.Name + "_Changed", "SliderChanged" }.FirstOrDefault(m => c.GetType().GetMethod(m, System.Type.EmptyTypes) != null);
            if (f.GetValue(c) is UIProgressBar bar && n != null) bar.onChange.Add(new EventDelegate(c, n));
        }
    }

    static GameObject Root(string name, params string[] comps)
    {
        var go = new GameObject(name);
        // Roots are created inactive, so their scripts do not start until Build switches them on.
        go.SetActive(false);
        foreach (var n in comps) Placed.Add(Add(go, Type(n)));
        return go;
    }

    static GameObject Child(GameObject parent, string name, params string[] comps)
    {
        var go = Obj(parent, name);
        foreach (var n in comps) Placed.Add(Add(go, Type(n)));
        return go;
    }

    static GameObject Holder(Component owner)
    {
        // One "Prefabs" holder per owner is reused. Being inactive, it keeps the templates inside
        // it from running.
        var h = owner.transform.Find("Prefabs")?.gameObject;
        if (h == null) { h = Obj(owner.gameObject, "Prefabs"); h.SetActive(false); }
        return h;
    }

    static GameObject Obj(GameObject parent, string name)
    {
        var go = new GameObject(name);
        // Passing false keeps the default local position, rotation and scale under the parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // Adds a component with what it carries along (co-components and named children).
    static Component Add(GameObject go, Type t)
    {
        // An existing component of the type is reused rather than duplicated.
        var c = go.GetComponent(t) ?? go.AddComponent(t);
        // Walks the class and its game base classes, so every MenuWidget subclass also gets a
        // UIPanel and the container children. The walk stops at the first base class outside the
        // game assembly.
        for (var b = t; b != null && b.Assembly == Game; b = b.BaseType)
        {
            if (With.TryGetValue(b.Name, out var extra)) foreach (var e in extra) Add(go, Type(e));
            if (Kids.TryGetValue(b.Name, out var kids))
                foreach (var k in kids) if (go.transform.Find(k) == null) Add(Obj(go, k), typeof(UIWidget));
        }
        return c;
    }

    /// <summary>
    /// Maps short type names to component types; it is built on the first lookup.
    /// </summary>
    static Dictionary<string, Type> types;
    static Type Type(string name)
    {
        if (types == null)
        {
            types = new Dictionary<string, Type>();
            foreach (var t in Game.GetTypes().Concat(Engine.GetTypes()))
                if (typeof(Component).IsAssignableFrom(t) && !types.ContainsKey(t.Name)) types[t.Name] = t;
        }
        // An unknown name throws KeyNotFoundException.
        return types[name];
    }

    /// <summary>
    /// Entries are separated by spaces and split at the first '='. A duplicate key makes
    /// ToDictionary throw.
    /// </summary>
    static Dictionary<string, T> Table<T>(string s, Func<string, T> parse) =>
        s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split(new[] { '=' }, 2)).ToDictionary(e => e[0], e => parse(e[1]));
    static Dictionary<string, int> Table(string s) => Table(s, int.Parse);
}
