// The host's part of the scene: builds the objects that the game's Unity scene holds, with the
// components and Inspector values that the code looks up. Engine scenes are not written here, and
// every mesh, material, texture, sprite and clip is a blank placeholder.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene {
    /// <summary>
    /// Wires every controller's fields by hand: GameController gets its sound, player, ball and UI
    /// references here, and UIController's fields are filled canvas by canvas before the closing
    /// loop reads the badges through them.
    /// </summary>
    public static void Build () {
        // Prefabs and shop models live under an inactive holder, as assets outside the scene do.
        GameObject assets = new GameObject("assets");
        // Show returns at any inactive object, so nothing under this holder is ever printed.
        assets.SetActive(false);

        GameObject game = new GameObject("game");
        game.AddComponent<AudioSource>();
        SoundController sound = game.AddComponent<SoundController>();
        sound.clips = new AudioClip[] { new AudioClip() { name = "ballHit" }, new AudioClip() { name = "throw" }, new AudioClip() { name = "startup" }, new AudioClip() { name = "clock" } };
        GameController gameController = game.AddComponent<GameController>();
        gameController.soundController = sound;

        GameObject player = new GameObject("player");
        PlayerController playerController = player.AddComponent<PlayerController>();
        // Fill adds a Camera for cam, since that field is a component, and gives hoop and net
        // plain GameObjects.
        Fill(playerController, player, "cam", "hoop", "net");
        Model(playerController.hoop, "hoop");
        // The net gets a Cloth so that PlayerController.RegisterNetCollider has sphere colliders
        // to set.
        Model(playerController.net, "net").AddComponent<Cloth>();
        // Host.Ball finds a contact by these tags, and the Hoop tag is the one contact sent to the
        // ball as a collision rather than a trigger.
        Contact(playerController.hoop, "Hoop");
        Contact(Child(player, "scoreTrigger"), "Score");
        Contact(Child(player, "missTrigger"), "Miss");
        // The floor sits at the root, not under the player, so moving the hoop along z leaves it
        // in place.
        Contact(new GameObject("floor"), "Die");
        gameController.player = playerController;

        GameObject ballObject = new GameObject("ball");
        ballObject.AddComponent<Rigidbody>();
        ballObject.AddComponent<SphereCollider>();
        Model(ballObject, "ball");
        BallController ball = ballObject.AddComponent<BallController>();
        ball.throwForce = new Vector3(-700.0f, 900.0f, 0.0f);
        // Both effect systems are children of the ball, so Show prints them indented under it,
        // with playing when they run.
        ball.effects = new List<ParticleSystem>() { Child(ballObject, "sparks").AddComponent<ParticleSystem>(), Child(ballObject, "flames").AddComponent<ParticleSystem>() };
        ball.shadow = Child(ballObject, "shadow").transform;
        gameController.ball = ball;

        GameObject menuCanvas = Canvas("menuCanvas").gameObject;
        UIController ui = menuCanvas.AddComponent<UIController>();
        gameController.UI = ui;
        // Each path's segments become nested children of the canvas, and every segment whose name
        // matches a UIController field fills that field: menu/logo/logoBall creates menu, logo and
        // logoBall, so ui.menu, used below, is set this way too.
        Fill(ui, menuCanvas, "menu/logo/logoBall", "menu/settingsButton", "menu/soundButton/soundOff", "menu/vibrationButton/vibrationOff",
            "menu/customizationButton/customizationButtonAttention", "menu/challengesButton/challengesButtonAttention",
            "menu/prizeMachineButton/prizeMachineAttention", "menu/customizationProgressBar", "menu/challengesProgressBar", "menu/tutorial/tutorialFinger",
            "gameover/bestScoreText", "gameover/bestScoreIcon", "gameover/socialButton/socialIcon", "gameover/restartButton", "gameover/leaderboardButton",
            "gameover/backToChallengesButton", "gameover/backToMenuChallengesButton", "gameover/confettiParticles");
        Model(ui.logoBall, "logoBall");
        // These go on the menu object that the Fill above created, not on the canvas.
        ui.menu.AddComponent<RectTransform>();
        ui.menu.AddComponent<iPhoneXPanelFix>();
        ui.instagram = new Sprite() { name = "instagram" };
        ui.fb = new Sprite() { name = "fb" };

        ui.gameplay = Canvas("gameplay");
        Fill(ui, ui.gameplay.gameObject, "gameplayScoreField", "gameplayTemporaryInfoField", "gameplayChallengeTimeField",
            "reviveContainer/reviveButton/reviveCounter", "startFromReviveCounter");
        // Fill creates objects active, so the revive countdown is hidden here explicitly.
        ui.startFromReviveCounter.gameObject.SetActive(false);

        ui.shop = Canvas("shop");
        ShopController shop = ui.shop.gameObject.AddComponent<ShopController>();
        Fill(ui, ui.shop.gameObject, "ballsButton/shopBallsTabActive", "ballsButton/shopBallsTabAttention", "hoopsButton/shopHoopsTabActive",
            "hoopsButton/shopHoopsTabAttention", "netsButton/shopNetsTabActive", "netsButton/shopNetsTabAttention");
        // These tab objects are siblings of the tab buttons, and ShopController.InitTab parents
        // one item button per item under each of them.
        Fill(shop, ui.shop.gameObject, "ballsTab", "hoopsTab", "netsTab");
        // The children are made in the order lock, then selected, which are the child 0 and child
        // 1 that ShopController.RefreshTab toggles.
        shop.itemButtonPrefab = Button(assets, "itemButton", "lock", "selected");
        shop.balls = new GameObject[3];
        shop.hoops = new GameObject[3];
        shop.nets = new GameObject[3];
        // Three items per kind, named ball1 to ball3, hoop1 to hoop3 and net1 to net3; the names
        // differ across kinds, so each item has its own unlocked and selected keys.
        for (int i = 0; i < 3; i++) {
            shop.balls[i] = Model(Child(assets, "ball" + (i + 1)), "ball" + (i + 1));
            // GameController.ApplyBall copies this BallController's textures and idle rotation
            // onto the ball in play.
            BallController item = shop.balls[i].AddComponent<BallController>();
            item.defaultTex = new Texture2D(1, 1) { name = "ball" + (i + 1) };
            item.fireTex = new Texture2D(1, 1) { name = "ball" + (i + 1) + " fire" };
            // The idle rotation steps by 30 degrees about y: 0, 30 and 60 for ball1, ball2 and
            // ball3.
            item.idleRotation = new Vector3(0.0f, 30.0f * i, 0.0f);
            shop.hoops[i] = Model(Child(assets, "hoop" + (i + 1)), "hoop" + (i + 1));
            shop.nets[i] = Model(Child(assets, "net" + (i + 1)), "net" + (i + 1));
        }

        ui.info = Canvas("info");
        Fill(ui, ui.info.gameObject, "shopInfo/shopInfoText", "shopInfo/shopInfoModel", "shopInfo/shopInfoButtonTry", "shopInfo/shopInfoButtonEquip",
            "challengeInfo/challengeInfoNumberText", "challengeInfo/challengeInfoText", "challengeInfo/challengeInfoButtonUnlock",
            "challengeInfo/challengeInfoButtonGo", "allUnlockedInfo");
        // The info panel's model gets its own renderer and mesh filter, named shopInfoModel.
        Model(ui.shopInfoModel, "shopInfoModel");

        ui.prize = Canvas("prize");
        Fill(ui, ui.prize.gameObject, "prizeLaunchButton", "prizeLaunchButtonVideo", "prizeTimeNotificationContainer/prizeStatusField", "prizeBackButton");
        // The prize machine is a root object outside every canvas, with its timer on the same
        // object and the wheel on a child.
        ui.prizeMachine = new GameObject("prizeMachine").AddComponent<PrizeMachineController>();
        ui.prizeMachine.prizeMachineTimer = ui.prizeMachine.gameObject.AddComponent<PrizeMachineTimer>();
        ui.prizeMachine.wheel = Child(ui.prizeMachine.gameObject, "wheel").AddComponent<SlotWheelController>();

        ui.challenges = Canvas("challenges");
        ChallengesController challenges = ui.challenges.gameObject.AddComponent<ChallengesController>();
        Fill(ui, ui.challenges.gameObject, "challengesBackButton");
        Fill(challenges, ui.challenges.gameObject, "container");
        challenges.challengeButtonPrefab = Button(assets, "challengeButton", "label", "completed");
        // Child 0 is label, so the label gets the Text component.
        challenges.challengeButtonPrefab.transform.GetChild(0).gameObject.AddComponent<Text>();
        // Difficulty colours run from green at 0 through yellow at 0.5 to red at 1.
        challenges.difficultyGradient = new Gradient() {
            colorKeys = new GradientColorKey[] { new GradientColorKey(new Color(0, 1, 0), 0), new GradientColorKey(new Color(1, 1, 0), 0.5f), new GradientColorKey(new Color(1, 0, 0), 1) }
        };

        // All six badge fields were filled by the Fill calls above, so this loop has to stay after
        // them; each badge starts hidden.
        foreach (GameObject badge in new GameObject[] { ui.customizationButtonAttention, ui.challengesButtonAttention, ui.prizeMachineAttention,
            ui.shopBallsTabAttention, ui.shopHoopsTabAttention, ui.shopNetsTabAttention }) {
            badge.AddComponent<AttentionSignController>();
            badge.SetActive(false);
        }
    }

    /// <summary>
    /// Makes each path's objects under root, named after the owner's fields, and fills those
    /// fields: a GameObject field with the object, a component field with that component added.
    /// </summary>
    private static void Fill (object owner, GameObject root, params string[] paths) {
        foreach (string path in paths) {
            GameObject parent = root;
            foreach (string name in path.Split('/')) {
                GameObject obj = null;
                // An existing child of the same name is reused, so paths that share a prefix, such
                // as menu/..., share one object; the first match wins.
                for (int i = 0; i < parent.transform.childCount && obj == null; i++) {
                    obj = parent.transform.GetChild(i).name == name ? parent.transform.GetChild(i).gameObject : null;
                }
                obj = obj ?? Child(parent, name);
                // The field is looked up by this segment's name alone, for every segment of the
                // path, not by the whole path.
                FieldInfo field = owner.GetType().GetField(name);
                // A field that is already set keeps its value, so a later Fill never overwrites
                // earlier wiring, and a shared segment is only filled once.
                if (field != null && field.GetValue(owner) == null) {
                    // For a component field, AddComponent is called generically with the field's
                    // type: a Text field adds a Text to the object and stores it.
                    field.SetValue(owner, field.FieldType == typeof(GameObject) ? obj : typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(field.FieldType).Invoke(obj, null));
                }
                parent = obj;
            }
        }
    }

    private static GameObject Child (GameObject parent, string name) {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// Returns the Canvas component, not the object, so callers can assign UIController's canvas
    /// fields directly.
    /// </summary>
    private static Canvas Canvas (string name) {
        GameObject canvas = new GameObject(name);
        canvas.AddComponent<CanvasScaler>();
        return canvas.AddComponent<Canvas>();
    }

    /// <summary>
    /// The material and mesh both take the given name, which is what Show prints after material;
    /// obj is returned so calls can be chained.
    /// </summary>
    private static GameObject Model (GameObject obj, string material) {
        obj.AddComponent<MeshRenderer>().sharedMaterial = new Material() { name = material };
        obj.AddComponent<MeshFilter>().sharedMesh = new Mesh() { name = material };
        return obj;
    }

    /// <summary>
    /// The plain Collider added here is what Host.Ball passes to the ball as the contact.
    /// </summary>
    private static void Contact (GameObject obj, string tag) {
        obj.tag = tag;
        obj.AddComponent<Collider>();
    }

    /// <summary>
    /// A button prefab with a CustomButtonScript and its two children, such as a label and a mark.
    /// </summary>
    private static GameObject Button (GameObject assets, string name, string first, string second) {
        GameObject button = Child(assets, name);
        // ShopController.InitTab sets anchoredPosition through this RectTransform.
        button.AddComponent<RectTransform>();
        button.AddComponent<Image>();
        // InitTab adds its click listener to this CustomButtonScript, and Host.Click finds it as
        // the IPointerClickHandler.
        button.AddComponent<CustomButtonScript>();
        Child(button, first);
        Child(button, second);
        return button;
    }
}
