// GameScene: the teaching game (HL* scripts in App/src), built in code.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // The six motions (HLSelect.N) with their clip lengths in seconds.
    static readonly (string name, float length)[] Motions =
        { ("VIdle", 4f), ("PIdle", 4f), ("VStep", 6f), ("PStep", 6f), ("Wrestling", 8f), ("StandUp", 5f) };

    static void GameScene()
    {
        // The Canvas is the first root object, so at quit its panels turn off while the rest still exists.
        GameObject canvas = CanvasRoot();
        ArCamera(typeof(Camera));

        // Managers before the panels: their Awake fills the tables and registers HLGameDatas.BGM/game.
        Obj("AudioManage", (Transform)null, typeof(HLAudioManage));
        Obj("ImageManage", (Transform)null, typeof(HLImageManage));
        Obj("BGM", (Transform)null, typeof(AudioSource), typeof(HLBGM)).GetComponent<AudioSource>().loop = true;
        Obj("GameAudio", (Transform)null, typeof(RectTransform), typeof(AudioSource), typeof(HLSetScreen)); // moves itself under Canvas
        Obj("Gesture", (Transform)null, typeof(EasyGesture), typeof(Lean.LeanTouch));

        // The model: HLModelManage moves it under ZalraVikCamera/camera; its children are hidden
        // until a panel shows one. Each plays its narration (JALMENO/Audio/PB/p<name>) when shown.
        GameObject model = Obj("Model", (Transform)null, typeof(HLModelManage), typeof(SimpleRotateScale));
        GameObject hello = Inactive(Part(model, "hello", "pHello", 0));
        GameObject bianshen = Inactive(Part(model, "bianshen", "pBS", 0));
        foreach (var m in Motions) Inactive(Part(model, m.name, "p" + m.name, m.length));

        GameObject home = Obj("Home", canvas, typeof(HLRelation));
        GameObject select = Inactive(Obj("Select", canvas, typeof(HLRelation)));
        GameObject activity = Inactive(Obj("Activity", canvas, typeof(AudioSource), typeof(HLRelation)));
        GameObject answer = Inactive(Obj("Answer", canvas, typeof(AudioSource), typeof(HLRelation)));
        GameObject back = Btn("Back", canvas, typeof(HLBack));
        GameObject exit = Btn("Exit", canvas, typeof(HLExit));
        Btn("Logo", canvas, typeof(HLLogoButton));
        Obj("Mask", canvas, typeof(Image), typeof(HLMaskManage));
        Link(home, null, select);
        Link(select, home, activity);
        Link(activity, select, answer);
        Link(answer, activity, null);

        // Home: greeting timeline, Go to the grid, the rotate hint that a drag hides.
        GameObject go = Btn("Go", home, typeof(HLGoButton));
        GameObject hand = Inactive(Obj("Hand", home, typeof(Image)));
        GameObject tipRotate = Obj("TipRotate", home, typeof(Image));
        HLHome h = home.AddComponent<HLHome>();
        h.back = back; h.exit = exit; h.go = go;
        h.hello = hello; h.bianshen = bianshen; h.hand = hand; h.tipRotate = tipRotate;
        model.AddComponent<DragExample>().s = new[] { tipRotate };

        // Select: the grid of motions, built by HLSelect from the AMI item template
        // (item button four levels below the panel: Select/View/Grid/<item>/Button).
        GameObject title = Obj("Title", select, typeof(Image));
        GameObject grid = Obj("Grid", Obj("View", select));
        GameObject ami = Inactive(Obj("AMI", select));
        GameObject picture = Obj("Image", ami, typeof(Image));
        Obj("Image", picture, typeof(Image));
        GameObject itemButton = Btn("Button", ami, typeof(HLSelectItemButton));
        GameObject itemFlower = Obj("Flower", ami, typeof(Image));
        HLActiveInformation info = ami.AddComponent<HLActiveInformation>();
        info.flower = itemFlower; info.image = picture; info.button = itemButton;
        HLSelect sel = select.AddComponent<HLSelect>();
        sel.Title = title; sel.Grid = grid; sel.AMI = ami;

        // Activity: title, voice, the model's motion, replay after the clip, Enter to the quiz.
        GameObject acTitle = Obj("Title", activity, typeof(Image));
        GameObject acFlower = Obj("Flower", activity, typeof(Image));
        GameObject replay = Btn("Replay", activity, typeof(HLReplayButton));
        Btn("Enter", activity, typeof(HLGameButton));
        HLActivity act = activity.AddComponent<HLActivity>();
        act.model = model; act.rePlay = replay; act.title = acTitle; act.flower = acFlower;

        // Answer: three questions (picture button + right/wrong mark) and Account with Success.
        GameObject qGrid = Obj("Grid", answer);
        for (int i = 1; i <= 3; i++)
        {
            GameObject q = Obj("Question" + i, qGrid);
            GameObject pic = Btn("Picture", q);
            Obj("Image", pic, typeof(Image));
            HLQuestion hq = q.AddComponent<HLQuestion>();
            hq.Picture = pic;
            hq.trueFalse = Obj("TrueFalse", q, typeof(Image));
        }
        GameObject account = Inactive(Obj("Account", answer));
        GameObject success = Inactive(Obj("Success", account, typeof(Image), typeof(AudioSource)));
        Sound(success, "JALMENO/Audio/PB/pSuccess");
        account.AddComponent<HLAcount>().sb = Btn("OK", success);
        HLAnswer ans = answer.AddComponent<HLAnswer>();
        ans.Grid = qGrid; ans.activity = activity;
    }

    static void Link(GameObject panel, GameObject befor, GameObject next)
    {
        HLRelation r = panel.GetComponent<HLRelation>();
        r.befor = befor; r.next = next;
    }

    // A part of the model: an Animator with one clip named after it (when it has a length) and
    // an AudioSource that plays its narration when the part is shown.
    static GameObject Part(GameObject model, string name, string narration, float length)
    {
        GameObject part = Obj(name, model, typeof(Animator), typeof(AudioSource));
        if (length > 0)
            part.GetComponent<Animator>().AddClip(name, length);
        Sound(part, "JALMENO/Audio/PB/" + narration);
        return part;
    }

    static void Sound(GameObject go, string clip)
    {
        AudioSource a = go.GetComponent<AudioSource>();
        a.clip = Resources.Load<AudioClip>(clip);
        a.playOnAwake = true;
    }
}
