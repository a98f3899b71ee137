/*
 * Builds the whole scene for stage 4 or 5 in code and plays it from text commands. The constructor
 * links App, the novel screen and the stage screen to the stage. It fills every public field that
 * the concrete stage class declares, choosing a value by the field's type, and then activates the
 * stage. Do sends one command to a screen manager or to the stage, then runs PlayerLoop so
 * coroutines and tweens advance. Screen then reads active flags and texts back as lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージのシーン: builds the scene that the editor would hold for stage 4 or 5, and plays it
/// from typed commands, doing the engine's part with the stand-in's frame loop.
/// </summary>
public class StageScene
{
    public readonly Stage stage;
    public readonly StageScreenMgr stageScreenMgr;
    public readonly NewNovelScreenMgr novelScreenMgr;
    public readonly App app;

    /// <summary>
    /// Keys must match the stage's ItemDef field names: an ItemDef field whose name is missing here
    /// throws KeyNotFoundException in the constructor.
    /// </summary>
    private static readonly Dictionary<string, string> itemNames = new Dictionary<string, string>
    {
        ["tateDef"] = "盾",
        ["kenDef"] = "剑",
        ["pantsuDef"] = "内裤",
    };

    public StageScene(int stageNumber)
    {
        // App goes on an active object, so AddComponent runs its Awake at once and App.instance is
        // set before any stage exists.
        app = new GameObject("App").AddComponent<App>();
        app.seSource = app.gameObject.AddComponent<AudioSource>();
        app.bgmSource = app.gameObject.AddComponent<AudioSource>();
        // Each AudioClip field gets a clip named after the field, which is the name Screen prints
        // for the BGM.
        foreach (var field in typeof(App).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            field.SetValue(app, new AudioClip { name = field.Name });
        }

        novelScreenMgr = new GameObject("NovelScreen").AddComponent<NewNovelScreenMgr>();
        // Panels and buttons start inactive until the managers show them; Screen reports only
        // active objects.
        novelScreenMgr.msgPanel = Hidden("MsgPanel");
        novelScreenMgr.msgText = novelScreenMgr.msgPanel.AddComponent<Text>();
        novelScreenMgr.leftFace = Hidden("LeftFace").AddComponent<Image>();
        novelScreenMgr.rightFace = Hidden("RightFace").AddComponent<Image>();
        novelScreenMgr.optionButtons = Enumerable.Range(0, 3).Select(i => Hidden("Option" + i)).ToArray();
        novelScreenMgr.optionTexts = novelScreenMgr.optionButtons.Select(button => button.AddComponent<Text>()).ToArray();

        stageScreenMgr = new GameObject("StageScreen").AddComponent<StageScreenMgr>();
        stageScreenMgr.alphaFilter = Hidden("AlphaFilter");
        stageScreenMgr.alphaFilter.AddComponent<Image>();
        stageScreenMgr.views = Enumerable.Range(0, 3).Select(i => Hidden("View" + i)).ToArray();
        // View 0 starts active, the same view that OnClickRetry returns to.
        stageScreenMgr.views[0].SetActive(true);
        stageScreenMgr.endScreen = Hidden("EndScreen");
        stageScreenMgr.endText = stageScreenMgr.endScreen.AddComponent<Text>();
        stageScreenMgr.clearScreen = Hidden("ClearScreen");

        // The stage stays inactive until its fields are set, so that its OnEnable finds them.
        var stageObject = Hidden("Stage" + stageNumber);
        stage = stageNumber == 4 ? stageObject.AddComponent<Stage4>() : stageObject.AddComponent<Stage5>();
        stage.stageScreenMgr = stageScreenMgr;
        stage.novelScreenMgr = novelScreenMgr;
        stageScreenMgr.stage = stage;
        // DeclaredOnly leaves out the Stage base fields set just above; Shown walks this same
        // field list.
        foreach (var field in stage.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            var type = field.FieldType;
            if (type == typeof(GameObject) || type == typeof(Image))
            {
                // Both GameObject and Image fields get an object that carries an Image, and a new
                // GameObject starts active, so these objects show until stage code hides them.
                var image = new GameObject(field.Name).AddComponent<Image>();
                field.SetValue(stage, type == typeof(Image) ? image : image.gameObject);
            }
            else if (type == typeof(Sprite))
            {
                field.SetValue(stage, new Sprite { name = field.Name });
            }
            else if (type == typeof(Sprite[]))
            {
                // A Sprite[] field gets three frames named after the field with 0, 1 and 2
                // appended.
                field.SetValue(stage, Enumerable.Range(0, 3).Select(i => new Sprite { name = field.Name + i }).ToArray());
            }
            else if (type == typeof(ItemDef))
            {
                field.SetValue(stage, new ItemDef { itemName = itemNames[field.Name] });
            }
        }
        if (stage is Stage4 stage4)
        {
            var slash = Hidden("Slash");
            slash.AddComponent<Image>();
            // SetParent adds Slash to koyakku's children, where Transform.Find looks it up by the
            // name Slash.
            slash.transform.SetParent(stage4.koyakku.transform);
        }
        stageObject.SetActive(true);
    }

    private static GameObject Hidden(string name)
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// Carries out one command, runs the frame loop for ten simulated seconds and returns the
    /// screen; an unknown command or a wrong number returns one line and changes nothing.
    /// </summary>
    public string Do(string line)
    {
        // For example, "hold 剑" gives two words: number stays -1 because 剑 is not an int, and held
        // is the owned item named 剑, or null.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // number is -1 unless there are exactly two words and the second parses, so the guarded
        // cases below reject it.
        var number = words.Length == 2 && int.TryParse(words[1], out var n) ? n : -1;
        var held = words.Length == 2 ? stageScreenMgr.items.Find(item => item.itemName == words[1]) : null;
        switch (words.FirstOrDefault())
        {
            case "tap":
                novelScreenMgr.OnTap();
                break;
            case "option" when number >= 0 && number < novelScreenMgr.optionButtons.Length:
                novelScreenMgr.OnClickOption(number);
                break;
            case "view" when number >= 0 && number < stageScreenMgr.views.Length:
                stageScreenMgr.ChangeView(number);
                break;
            // A bare "hold" sets heldItem to null, because held is null for one word; "hold name"
            // needs an item in the inventory.
            case "hold" when words.Length == 1 || held != null:
                stageScreenMgr.heldItem = held;
                break;
            // When the end screen is not shown, "retry" falls to default like any other word.
            case "retry" when stageScreenMgr.endScreen.activeSelf:
                stageScreenMgr.OnClickRetry();
                break;
            default:
                // Runs only a single word that names a public, parameterless instance method
                // declared by the stage class itself; the match is case-sensitive.
                var handler = words.Length == 1 ? stage.GetType().GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes) : null;
                if (handler == null)
                {
                    // Returns before PlayerLoop.Run, so a rejected command does not advance time.
                    return "not a command here: " + line;
                }
                handler.Invoke(stage, null);
                break;
        }
        // Ten seconds at a deltaTime of 1/30 is about 300 frames, enough for a one-second fade and
        // any shorter wait to finish before the screen is read.
        PlayerLoop.Run(10f);
        return Screen();
    }

    /// <summary>
    /// What the screen shows: the message and its face, the choices, the inventory, the end or the
    /// stage clear, the BGM, the view and the stage's objects shown.
    /// </summary>
    public string Screen()
    {
        var screen = new StringBuilder();
        if (novelScreenMgr.msgPanel.activeSelf)
        {
            // The left face wins when active; ShowMsg gives both faces the same sprite, and
            // FaceType.None shows neither, leaving no prefix.
            var face = novelScreenMgr.leftFace.gameObject.activeSelf ? novelScreenMgr.leftFace.sprite.name + " (left): "
                : novelScreenMgr.rightFace.gameObject.activeSelf ? novelScreenMgr.rightFace.sprite.name + " (right): " : "";
            screen.AppendLine("msg: " + face + novelScreenMgr.msgText.text);
        }
        for (var i = 0; i < novelScreenMgr.optionButtons.Length; i++)
        {
            if (novelScreenMgr.optionButtons[i].activeSelf)
            {
                screen.AppendLine("option " + i + ": " + novelScreenMgr.optionTexts[i].text);
            }
        }
        // With no held item, nothing follows "held: ".
        screen.AppendLine("items: " + string.Join(", ", stageScreenMgr.items.Select(item => item.itemName)) + "; held: " + stageScreenMgr.heldItem?.itemName);
        if (stageScreenMgr.endScreen.activeSelf)
        {
            screen.AppendLine("end: " + stageScreenMgr.endText.text);
        }
        if (stageScreenMgr.clearScreen.activeSelf)
        {
            screen.AppendLine("stage clear");
        }
        screen.AppendLine("bgm: " + (app.bgmSource.isPlaying ? app.bgmSource.clip.name : ""));
        // The index is -1 when no view is active.
        var view = Array.FindIndex(stageScreenMgr.views, v => v.activeSelf);
        return screen.Append("view " + view + "; shown: " + string.Join(" ", Shown())).ToString();
    }

    /// <summary>
    /// The names of the stage's objects now shown.
    /// </summary>
    public IEnumerable<string> Shown()
    {
        foreach (var field in stage.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            // Fields of any other type, such as Sprite or ItemDef, never count as shown.
            var shown = field.GetValue(stage) switch
            {
                GameObject gameObject => gameObject.activeSelf,
                Image image => image.gameObject.activeSelf,
                _ => false,
            };
            if (shown)
            {
                yield return field.Name;
            }
        }
    }
}
