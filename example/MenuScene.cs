/*
 * Builds the main menu scene in code with the Build helpers. Build first gets the Levels_Manager
 * from Services, which reuses the kept services when they already exist and creates them
 * otherwise. It then makes one UI root and hangs the sign-in panel, menu, settings, shop and
 * message box under it, and adds the music players last. Buttons are wired by component and method
 * name through Btn, so menu and leaderboard buttons call into the Levels_Manager, LoginManager and
 * Leaderboard_Manager instances made here. Loc and Hidden return their argument, so they can wrap
 * a creation call inline.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using B = Example.Build;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The main menu (scene 0): services and loader, levels, new game / continue, version, exit, link,
    /// music, settings, shop, sign-in panel and leaderboard. Art is left out; texts stay.
    /// </summary>
    public static class MenuScene
    {
        /// <summary>
        /// Services must come first because Menu wires its new-game, continue and level buttons to
        /// the Levels_Manager it returns. All panels share the single UI root made on the next
        /// line. Music has no UI and goes last.
        /// </summary>
        public static void Build()
        {
            // Either the Levels_Manager kept from an earlier visit or a freshly built one; the
            // level list is read from it in Menu.
            Levels_Manager levels = Services();
            Transform ui = B.Ui("UI", null).transform;
            // Sign-in panel first: its LoginManager listens for edited saves before others read them.
            SignIn(ui);
            Menu(ui, levels);
            SettingsPanel(ui);
            Shop(ui);
            Messages(ui);
            Music();
        }

        /// <summary>A button with a label, wired to target.method(arg).</summary>
        static Button Btn(string name, Transform parent, Component target, string method, string label, object arg = null)
        {
            // Build wires the click to target.method, passing arg when given; level buttons use
            // this to pass their index.
            Button b = B.Button(name, parent, target, method, arg);
            // A null label leaves the button bare, so a caller can add its own text child, as the
            // Equip and Login buttons do.
            if (label != null)
            {
                B.Text("Label", b.transform, label);
            }
            return b;
        }

        /// <summary>
        /// Adds a Localize component to the text's object and hands back the same Text, so it can
        /// be assigned inline.
        /// </summary>
        static Text Loc(Text text)
        {
            text.gameObject.AddComponent<Localize>();
            return text;
        }

        /// <summary>
        /// Deactivates and returns the same object, so a hidden part can be created and stored in
        /// one expression.
        /// </summary>
        static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>Kept across scenes (singletons): PlayServices with its loader overlay, levels, graphics, achievements.</summary>
        static Levels_Manager Services()
        {
            // Back in the menu the kept ones serve: a second copy would destroy itself in Awake and
            // leave the menu's buttons wired to a dead object.
            Levels_Manager kept = Object.FindObjectOfType<Levels_Manager>();
            // Returning here skips every creation step below, including the loader overlay and the
            // level list.
            if (kept != null)
            {
                return kept;
            }
            GameObject services = B.Obj("PlayServices");
            services.AddComponent<PlayServices>();
            // The loader's overlay is parented under PlayServices, so it goes wherever that object
            // goes. The overlay holds the localized loading message and a progress slider.
            Transform overlay = B.Ui("Overlay", B.Ui("Loader", services.transform).transform).transform;
            Loc(B.Text("Message", overlay, "Loading..."));
            B.Slider("Slider", overlay);

            Levels_Manager levels = B.Add<Levels_Manager>("Levels_Manager");
            // Filled before Menu runs, because Menu creates one button per entry of this list.
            levels.Levels = LevelScenes.LevelList();
            B.Add<GraphicsOptimizer>("GraphicsOptimizer");
            B.Add<Achievement_Unlocker>("Achievement_Unlocker");
            return levels;
        }

        static void Menu(Transform ui, Levels_Manager levels)
        {
            Transform menu = B.Ui("Menu", ui).transform;
            NewGameContinue ngc = menu.gameObject.AddComponent<NewGameContinue>();
            ngc.NewGame = Btn("NewGame", menu, levels, "NewGame", "New game").gameObject;
            ngc.Continue = Btn("Continue", menu, levels, "Continue", "Continue").gameObject;
            Transform list = B.Ui("Levels", menu).transform;
            // One button per level, each passing its index to LoadLevel. For example, the third
            // entry becomes "Level2", calls LoadLevel(2) and shows that level's Name.
            for (int i = 0; i < levels.Levels.Count; i++)
            {
                Btn("Level" + i, list, levels, "LoadLevel", levels.Levels[i].Name, i);
            }
            // The VersionInfo component writes into this text.
            menu.gameObject.AddComponent<VersionInfo>().version = B.Text("Version", menu);
            Btn("Exit", menu, menu.gameObject.AddComponent<Exit>(), "ApplicationExit", "Exit");
            OpenUrl link = menu.gameObject.AddComponent<OpenUrl>();
            link.url = "https://play.google.com/store/apps/developer?id=Zombie+Shooter";
            // The button calls openURL on the OpenUrl component, which holds the address set just
            // above.
            Btn("Link", menu, link, "openURL", "More games");
        }

        static void SettingsPanel(Transform ui)
        {
            Transform panel = B.Ui("Settings", ui).transform;
            Settings settings = panel.gameObject.AddComponent<Settings>();
            Transform content = B.Ui("Content", panel).transform;
            // The panel's size updater sits on the content object with a size of (0, 60).
            settings.panel = content.gameObject.AddComponent<UpdatePanelSize>();
            settings.panel.size = new Vector2(0f, 60f);
            // This label/slider/toggle row and the divider text are handed to Settings as
            // templates rather than filled in here.
            GameObject row = B.Ui("Row", content);
            B.Text("Label", row.transform);
            B.Slider("Slider", row.transform);
            B.Toggle("Toggle", row.transform);
            settings.RowTemplate = row;
            settings.DividerTemplate = B.Text("Divider", content).gameObject;
            // The in-game fire button and radar camera the panel also drives; blank here.
            settings.FireButton_Right = B.Ui("FireButton_Right", panel);
            settings.RadarCamera = B.Ui("RadarCamera", panel);
        }

        static void Shop(Transform ui)
        {
            Transform shop = B.Ui("Shop", ui).transform;
            // AllGoodsLoader and ShopGoodsInfo share the shop object; Prev, Next and every
            // attachment, equip and buy button call methods on ShopGoodsInfo.
            shop.gameObject.AddComponent<AllGoodsLoader>();
            ShopGoodsInfo info = shop.gameObject.AddComponent<ShopGoodsInfo>();
            Btn("Prev", shop, info, "Prev", "<");
            Btn("Next", shop, info, "Next", ">");
            info.Title = B.Text("Title", shop);
            info.AlreadyHave = B.Text("AlreadyHave", shop, "Already have").gameObject;
            info.ClassSlot = B.Ui("ClassSlot", shop);
            // The class and slot texts sit under ClassSlot, so that one object holds both.
            info.Class = Loc(B.Text("Class", info.ClassSlot.transform));
            info.Slot = Loc(B.Text("Slot", info.ClassSlot.transform));

            info.SightsDropdown = B.Dropdown("Sight", shop);
            info.BuySight = Btn("BuySight", shop, info, "GoToSight", "Buy sight").gameObject;
            // Each call returns the attachment's toggle and hands back its "Get …" button through
            // the out field. Silencer, Laser and Launcher rows call GoToSilencer, GoToLaser and
            // GoToGrenade.
            info.Silencer = Attachment(shop, info, "Silencer", "GoToSilencer", out info.BuySilencer);
            info.Laser = Attachment(shop, info, "Laser", "GoToLaser", out info.BuyLaser);
            info.Grenade = Attachment(shop, info, "Launcher", "GoToGrenade", out info.BuyGrenade);

            // The float is the bar's maximum. For example, a caliber bar runs 0..15 and an
            // ammunition bar runs 0..150.
            info.Caliber = Stat(shop, "Caliber", 15f, out info.CaliberSlider);
            info.Accuracy = Stat(shop, "Accuracy", 100f, out info.AccuracySlider);
            info.Distance = Stat(shop, "Distance", 100f, out info.DistanceSlider);
            info.FireRate = Stat(shop, "Fire rate", 10f, out info.FireRateSlider);
            info.ReloadTime = Stat(shop, "Reload time", 3f, out info.ReloadTimeSlider);
            info.Ammunition = Stat(shop, "Ammunition", 150f, out info.AmmunitionSlider);
            info.Loudnes = Stat(shop, "Loudness", 50f, out info.LoudnesSlider);
            info.Weight = Stat(shop, "Weight", 10f, out info.WeightSlider);

            // Built without a label so the localized Equip text can be created separately and kept
            // as EquipTextComponent.
            info.EquipButtonComponent = Btn("Equip", shop, info, "EquipThis", null);
            info.EquipButton = info.EquipButtonComponent.gameObject;
            info.EquipTextComponent = Loc(B.Text("Label", info.EquipButton.transform, "Equip"));
            info.BuyButton = Btn("Buy", shop, info, "PurchaseThis", "Buy").gameObject;
            // The price is a child of the Buy button, so it shows and hides with that button.
            info.PriceValue = B.Text("Price", info.BuyButton.transform);
        }

        /// <summary>A row (hidden when the weapon has no such attachment) with its toggle and a button to the attachment's page.</summary>
        static Toggle Attachment(Transform shop, ShopGoodsInfo info, string name, string goTo, out GameObject buy)
        {
            // For name "Laser", this gives row "LaserRow", a label "Laser", a button "BuyLaser"
            // reading "Get laser", and a toggle named "Laser".
            Transform row = B.Ui(name + "Row", shop).transform;
            B.Text("Label", row, name);
            buy = Btn("Buy" + name, row, info, goTo, "Get " + name.ToLowerInvariant()).gameObject;
            return B.Toggle(name, row);
        }

        /// <summary>A stat row: label, bar (display only) and the value text under a box, as ShopGoodsInfo hides text.parent.parent.</summary>
        static Text Stat(Transform shop, string label, float max, out Slider bar)
        {
            // The value text goes in Value under Box under this row, so text.parent.parent is this
            // row and hiding it hides label, bar and value together.
            Transform row = B.Ui(label, shop).transform;
            B.Text("Label", row, label);
            bar = B.Slider("Bar", row, 0f, max);
            // Bars only display the stat; players cannot drag them.
            bar.interactable = false;
            return B.Text("Value", B.Ui("Box", row).transform);
        }

        static void SignIn(Transform ui)
        {
            Transform panel = B.Ui("PlayGames", ui).transform;
            // The same UpdatePanelSize is given to LoginManager as SizeUpdater.
            UpdatePanelSize sizeUpdater = panel.gameObject.AddComponent<UpdatePanelSize>();
            LoginManager login = panel.gameObject.AddComponent<LoginManager>();
            login.SizeUpdater = sizeUpdater;
            // One button both signs in and out. Its two tips are children, with the sign-out tip
            // hidden at first.
            Button button = Btn("Login", panel, login, "LoginLogout", null);
            login.LoginTip = B.Text("LoginTip", button.transform, "Sign in").gameObject;
            login.LogoutTip = Hidden(B.Text("LogoutTip", button.transform, "Sign out").gameObject);
            login.UserInfo = B.Ui("UserInfo", panel);
            login.Icon = Rank(login.UserInfo.transform);
            login.PlayerName = B.Text("PlayerName", login.UserInfo.transform);
            // Achievements, top-players and top-arena buttons start hidden.
            login.AchievementsButton = Hidden(Btn("Achievements", panel, login, "ShowAchievements", "Achievements").gameObject);

            // The leaderboard is built here so its Leaderboard_Manager exists before the two top
            // buttons are wired to it. LoginManager gets the outer GPGInfo object through the out
            // argument.
            Leaderboard_Manager board = Leaderboard(ui, out login.Leaderboard);
            login.PlayersTop = Hidden(Btn("PlayersTop", panel, board, "UpdatePlayersLeaderboard", "Top players").gameObject);
            login.ArenaTop = Hidden(Btn("ArenaTop", panel, board, "UpdateArenaLeaderboard", "Top arena").gameObject);
        }

        /// <summary>UI/GPGInfo/GPGInfo, found by name by Leaderboard_Manager: titles, filters and the table of rows.</summary>
        static Leaderboard_Manager Leaderboard(Transform ui, out GameObject outer)
        {
            // The outer GPGInfo is returned to the caller and is also what the Close button hides.
            outer = B.Ui("GPGInfo", ui, false);
            Transform inner = B.Ui("GPGInfo", outer.transform, false).transform;
            Leaderboard_Manager board = B.Ui("Table", inner).AddComponent<Leaderboard_Manager>();
            board.TopPlayersTitle = Hidden(B.Text("TopPlayersTitle", inner, "Top players").gameObject);
            board.TopArenaTitle = Hidden(B.Text("TopArenaTitle", inner, "Top arena").gameObject);
            // Period buttons (Today, Week, AllTime) and audience buttons (Friends, Global) each
            // call a setter on the Leaderboard_Manager.
            board.Today = Btn("Today", inner, board, "SetToday", "Today");
            board.Week = Btn("Week", inner, board, "SetWeek", "Week");
            board.AllTime = Btn("AllTime", inner, board, "SetAllTime", "All time");
            board.Friends = Btn("Friends", inner, board, "SetFriends", "Friends");
            board.Global = Btn("Global", inner, board, "SetAllUsers", "All");
            ShowHideList close = inner.gameObject.AddComponent<ShowHideList>();
            close.ToHide = new[] { outer };
            Btn("Close", inner, close, "ShowHide", "Close");
            // Five table rows. Each has position, name and score texts carrying SetUIColor, a rank
            // badge, and a GPGRow on the row.
            for (int i = 0; i < 5; i++)
            {
                Transform row = B.Ui("Row" + i, board.transform).transform;
                B.Text("Position", row).gameObject.AddComponent<SetUIColor>();
                Rank(row);
                B.Text("Name", row).gameObject.AddComponent<SetUIColor>();
                B.Text("Score", row).gameObject.AddComponent<SetUIColor>();
                row.gameObject.AddComponent<GPGRow>();
            }
            return board;
        }

        /// <summary>A rank badge: up to five pips in a vertical layout.</summary>
        static RankIcon Rank(Transform parent)
        {
            // The VerticalLayoutGroup stacks the five pip images; RankIcon sits on the same
            // object.
            GameObject icon = B.Ui("Rank", parent);
            icon.AddComponent<VerticalLayoutGroup>();
            for (int i = 0; i < 5; i++)
            {
                B.Image("Pip" + i, icon.transform);
            }
            return icon.AddComponent<RankIcon>();
        }

        static void Messages(Transform ui)
        {
            MessageBox box = B.Ui("MessageBox", ui).AddComponent<MessageBox>();
            // Unchecked in the menu, so its Start does not queue the in-game tutorial tips; messages still show.
            box.enabled = false;
            // Handler starts hidden and holds the info, warning and done marks plus the message
            // text.
            box.Handler = Hidden(B.Ui("Handler", box.transform));
            box.Info = B.Text("Info", box.Handler.transform, "(i)").gameObject;
            box.Warning = B.Text("Warning", box.Handler.transform, "(!)").gameObject;
            box.Done = B.Text("Done", box.Handler.transform, "(ok)").gameObject;
            box.UI = B.Text("Message", box.Handler.transform);
        }

        /// <summary>ShowRndChildren wakes one of two inactive music players: an intro then a looped roll, or a plain loop.</summary>
        static void Music()
        {
            GameObject music = B.Obj("Music");
            // Both players start inactive under one parent, and ShowRndChildren on that parent is
            // what activates one.
            MusicPlayer first = Hidden(B.Obj("MusicPlayer0", music.transform)).AddComponent<MusicPlayer>();
            first.hasIntro = true;
            first.IntroLenth = 1;
            // The first player plays the intro once, the night theme twice, then the hunt theme
            // once.
            first.Roll = new[] { Seq("Theme_Intro", 1), Seq("Theme_Night", 2), Seq("Theme_Hunt", 1) };
            MusicPlayer second = Hidden(B.Obj("MusicPlayer1", music.transform)).AddComponent<MusicPlayer>();
            // The second player plays the hunt and night themes once each, with no intro.
            second.Roll = new[] { Seq("Theme_Hunt", 1), Seq("Theme_Night", 1) };
            music.AddComponent<ShowRndChildren>();
        }

        static MusicPlayer.Sequencer Seq(string clip, int repeat)
        {
            // Loads the clip from the same "Audio/" paths that Prefabs.RegisterAll registers the
            // three themes under.
            return new MusicPlayer.Sequencer { Sample = Resources.Load<AudioClip>("Audio/" + clip), RepeatCount = repeat };
        }
    }
}
