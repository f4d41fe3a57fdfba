// Plays Unity's part for the game, which Unity can't here: builds the scenes as Unity would load
// them, runs frames at 50 a second of game time, turns typed lines into the Input System's
// messages and plays the headbutt and kick clips. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Layer index given to the floor. The movement script's ground mask is built from it as 1
    /// &lt;&lt; 6 = 64, so only the floor counts as ground.
    /// </summary>
    const int Ground = 6;
    /// <summary>
    /// Images start Dim, and the views read a notch as lit only when its colour equals Lit, so the
    /// game's colour changes are what the printed state reports.
    /// </summary>
    static readonly Color Dim = new Color(0.3f, 0.3f, 0.3f), Lit = new Color(1, 1, 1);
    /// <summary>
    /// Maps an object name to that object and the message a click sends it; a later button with the
    /// same name replaces an earlier one.
    /// </summary>
    static readonly Dictionary<string, (GameObject, string)> buttons = new Dictionary<string, (GameObject, string)>();
    /// <summary>
    /// Holds one line-producing function per fighter, printed after every wait; each scene builder
    /// empties it.
    /// </summary>
    static readonly List<Func<string>> views = new List<Func<string>>();

    public static void Main()
    {
        // Makes float.Parse and the 0.00 formats use a dot whatever the machine's culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        // Scene names map to builders that create the scene's objects when SceneManager loads that
        // name.
        SceneManager.scenes["Title"] = Title;
        SceneManager.scenes["FighterSelect"] = FighterSelectScene;
        SceneManager.scenes["Fight"] = Fight;
        SceneManager.LoadScene("Title", LoadSceneMode.Single);
        // Runs the title scene's first frame before the first typed line is read.
        Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Echoes each input so the output reads as a transcript.
            Console.WriteLine("> " + line);
            Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
    }

    // Each line takes effect, then one frame runs.
    static void Do(string[] words)
    {
        if (words.Length == 2 && words[0] == "wait")
        {
            // Seconds become a rounded number of steps; at a step of 0.02, wait 0.5 runs 25 steps.
            // Each Step may itself run two frames.
            for (int i = (int)Math.Round(float.Parse(words[1]) / Engine.step); i > 0; i--)
            {
                Step();
            }
            // A wait prints the state and returns, so it runs only its counted steps and not the
            // extra one the other commands get.
            Console.WriteLine("scene " + SceneManager.active);
            views.ForEach(view => Console.WriteLine(view()));
            return;
        }
        // An unknown button name falls through to the usage line, which still runs a frame.
        if (words.Length == 2 && words[0] == "click" && buttons.TryGetValue(words[1], out (GameObject, string) button))
        {
            button.Item1.SendMessage(button.Item2);
        }
        else if (words.Length == 2 && words[0] == "key")
        {
            // The word must be a KeyCode member name, matched case-sensitively by Enum.Parse.
            Input.down.Add(Enum.Parse<KeyCode>(words[1]));
        }
        else if (words.Length >= 2 && (words[0] == "p1" || words[0] == "p2") && GameObject.FindWithTag(words[0] == "p1" ? "Player1" : "Player2") is GameObject fighter)
        {
            // The fighter is found by tag, so this works only once the Fight scene exists. With no
            // third word the message gets null, press sends 1f, release sends 0f, and a number x
            // sends Vector2(x, 0), so "p1 NAME -1" sends (-1, 0).
            fighter.SendMessage(words[1], words.Length < 3 ? null : new InputValue(words[2] == "press" ? (object)1f : words[2] == "release" ? 0f : new Vector2(float.Parse(words[2]), 0)));
        }
        else
        {
            Console.WriteLine("? click NAME | p1|p2 MESSAGE [press|release|X] | key X | wait SECONDS");
        }
        // Also runs after an unrecognized line.
        Step();
    }

    // A new scene shows its first frame before any input reaches it.
    static void Step()
    {
        if (Engine.Frame())
        {
            // At most one extra frame runs, even if this one also returns true.
            Engine.Frame();
        }
    }

    static void Title()
    {
        // Clearing here means a click or wait never reaches the previous scene's objects.
        buttons.Clear();
        views.Clear();
        // "click Start" sends StartButton to the StartGame component, whose sceneToLoad is
        // FighterSelect.
        Button(Add<StartGame>(Obj("Start"), "sceneToLoad", "FighterSelect"), "StartButton");
    }

    static void FighterSelectScene()
    {
        buttons.Clear();
        views.Clear();
        GameObject manager = Obj("PlayerManager");
        manager.tag = "PlayerManager";
        // The manager's sceneToLoad names FighterSelect, the scene it sits in.
        Add<PlayerManager>(manager, "sceneToLoad", "FighterSelect");
        // Adds one button per JSON file in the Resources folder beside the program, in sorted path
        // order. A file x.json gives a button named x that sends ThisFighterSelected, with x as
        // the stats file name.
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*.json").OrderBy(f => f))
        {
            string stats = Path.GetFileNameWithoutExtension(file);
            Button(Add<FighterSelect>(Obj(stats), "thisStatsFilename", stats), "ThisFighterSelected");
        }
        // Added last, so a stats file named Fight would lose its button to this one.
        Button(Add<FighterSelect>(Obj("Fight"), "sceneToLoad", "Fight"), "StartFight");
    }

    static void Fight()
    {
        buttons.Clear();
        views.Clear();
        // A 20 by 1 box centred at y -0.5 has its top at y 0. Fighters stand at 0.5 with their
        // ground check 0.5 below, exactly on that top.
        GameObject floor = Obj("Floor", null, 0, -0.5f);
        floor.layer = Ground;
        Add<BoxCollider2D>(floor, "size", new Vector2(20, 1));
        Fighter("p1", "Player1", -1, true);
        Fighter("p2", "Player2", 1, false);
    }

    static void Fighter(string label, string tag, float x, bool facingRight)
    {
        GameObject f = Obj(tag, null, x, 0.5f);
        f.tag = tag;
        if (!facingRight)
        {
            // Player2 starts turned 180 degrees about Y to face left; _facingRight is passed as
            // false below so the movement script agrees.
            f.transform.Rotate(0, 180, 0);
        }
        Animator animator = f.AddComponent<Animator>();
        testAnimator testAnimator = Add<testAnimator>(f, "animator", animator);
        Rigidbody2D rb = f.AddComponent<Rigidbody2D>();
        f.AddComponent<BoxCollider2D>();
        // hitParticle is a child of the fighter and starts inactive; the view shows hit only while
        // the game has it active.
        GameObject particle = Obj("hitParticle", f.transform, 0, 0, false);
        GameObject mash = Obj(label + " mash button", null, 0, 0, false);
        mash.AddComponent<Animator>();
        GameObject text = Obj(label + " balance text");
        Image[] revenge = { Img("revenge 1"), Img("revenge 2"), Img("revenge 3") };
        Image lightNotch = Img("light notch"), heavyNotch = Img("heavy notch"), milk1 = Img("milk notch 1"), milk2 = Img("milk notch 2");
        GameObject cloud = Obj("berserk cloud", null, 0, 0, false), berserkText = Obj("berserk text", null, 0, 0, false);
        // Every name here must be a field of the component's class, paired with a value of that
        // field's type.
        Add<PlayerMovement>(f, "moveSpeed", 5f, "jumpPower", 10f, "groundCheck", Obj("groundCheck", f.transform, 0, -0.5f).transform,
            "groundLayer", (LayerMask)(1 << Ground), "rb", rb, "_facingRight", facingRight, "stunTime", 0.5f, "animator", animator, "testAnimator", testAnimator);
        // Two spit prefabs: the light one at speed 10 for 5 damage, the heavy one at speed 8 for
        // 12.
        llamaCombat combat = Add<llamaCombat>(f, "balanceRecovery", 10f, "recoveryTimer", 2f, "mashingValue", 0.5f,
            "balanceText", text.AddComponent<TextMeshProUGUI>(), "recoverySlider", Obj("recovery slider").AddComponent<Slider>(), "recoveryMashButton", mash,
            "balanceTextAnimator", Add<BalancetextAnimator>(text, "animator", text.AddComponent<Animator>()), "revengeCounterArray", revenge,
            "spitChargeLight", 0.5f, "spitChargeHeavy", 1.5f, "firePoint", Obj("firePoint", f.transform, 0.8f).transform,
            "spitBullet1", Spit(10, 5), "spitBullet2", Spit(8, 12), "spitSlider", Obj("spit slider").AddComponent<Slider>(),
            "spitChargeLightNotch", lightNotch.gameObject, "spitChargeHeavyNotch", heavyNotch.gameObject, "underThresholdColor", Dim, "overThresholdColor", Lit,
            "sprite", f.AddComponent<SpriteRenderer>(), "testAnimator", testAnimator, "hitParticle", particle);
        Add<BerserkPhase>(f, "revengeMax", 3, "berserkTimerSpeed", -10f, "berserkBalanceMin", 20f, "berserkMult", 2f, "berserkBalanceRecovery", 20f,
            "berserkCloud", cloud, "berserkText", berserkText);
        Add<milk>(f, "milkGeneration", 10f, "milkThreshold", 50f, "milkBalanceRecovery", 15f, "milkSlider", Obj("milk slider").AddComponent<Slider>(),
            "notch1", milk1.gameObject, "notch2", milk2.gameObject, "underThresholdColor", Dim, "overThresholdColor", Lit);
        // ClipPlayer watches the same Animator the fighter's scripts set triggers on, and turns
        // those triggers into timed hitboxes.
        Add<ClipPlayer>(f, "animator", animator, "headbutt", Hitbox(f, "headbutt", 10), "kick", Hitbox(f, "kick", 7));
        // Reads the fighter live on each wait: stats name (blank while stats is null), position to
        // two places, balance text, the count of red revenge images, and a marker for each object
        // or notch that is on.
        views.Add(() => $"{label} {combat.stats?.fighterName} ({f.transform.position.x:0.00}, {f.transform.position.y:0.00}) {text.GetComponent<TextMeshProUGUI>().text}"
            + Shown(" hit", particle.activeSelf) + Shown(" mash", mash.activeSelf) + $" revenge {revenge.Count(i => i.color.Equals(Color.red))}"
            + Shown(" spit-light", lightNotch.color.Equals(Lit)) + Shown(" spit-heavy", heavyNotch.color.Equals(Lit))
            + Shown(" milk-1", milk1.color.Equals(Lit)) + Shown(" milk-2", milk2.color.Equals(Lit))
            + Shown(" cloud", cloud.activeSelf) + Shown(" berserk", berserkText.activeSelf));
    }

    static string Shown(string marker, bool on) => on ? marker : "";

    static GameObject Hitbox(GameObject fighter, string name, float damage)
    {
        GameObject hitbox = Obj(name, fighter.transform, 1, 0, false);
        // A trigger box 1.2 by 0.6, one unit ahead of the fighter's centre, inactive until a clip
        // switches it on.
        Add<BoxCollider2D>(hitbox, "size", new Vector2(1.2f, 0.6f), "isTrigger", true);
        Add<attackHitbox>(hitbox, "damage", damage, "recovery", 1.5f);
        return hitbox;
    }

    // A prefab: in no scene until it is instantiated.
    static GameObject Spit(float speed, float damage)
    {
        GameObject spit = Obj("Spit");
        Engine.objects.Remove(spit);
        Add<BoxCollider2D>(spit, "size", new Vector2(0.2f, 0.2f), "isTrigger", true);
        Add<SpitBullet>(spit, "rb", Add<Rigidbody2D>(spit, "gravityScale", 0f), "horSpeed", speed, "attackDamage", damage, "recovery", 1.5f);
        return spit;
    }

    /// <summary>
    /// Keyed by object name, so the word after click is the name of the object the script sits on.
    /// </summary>
    static void Button(MonoBehaviour script, string method) => buttons[script.gameObject.name] = (script.gameObject, method);

    static Image Img(string name)
    {
        Image image = Obj(name).AddComponent<Image>();
        image.color = Dim;
        return image;
    }

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        GameObject g = new GameObject(name);
        if (parent != null)
        {
            // The parent is set before the position, so x and y are local to it, as with firePoint
            // at 0.8 ahead of the fighter.
            g.transform.SetParent(parent);
        }
        g.transform.localPosition = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    // Sets serialized fields by name, as Unity's loader does.
    static T Add<T>(GameObject g, params object[] fields) where T : Component, new()
    {
        T c = g.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            // Arguments alternate name and value. GetField searches instance fields of T, public
            // or not; a name that matches none returns null and the call throws.
            typeof(T).GetField((string)fields[i], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(c, fields[i + 1]);
        }
        return c;
    }
}

// Plays the engine's headbutt and kick clips: the hitbox is on for part of the clip, which ends
// with its animation event.
public class ClipPlayer : MonoBehaviour
{
    public Animator animator;
    public GameObject headbutt;
    public GameObject kick;

    void Update()
    {
        // Both triggers are checked every frame, so if both are set in one frame both clips start.
        Play("headbutt", headbutt, "StopAttackHeadbutt");
        Play("kick", kick, "StopAttackKick");
    }

    void Play(string trigger, GameObject hitbox, string animationEvent)
    {
        // Equals with true is false for a missing parameter or a non-bool value, so an unset
        // trigger does nothing.
        if (Equals(animator.parameters.GetValueOrDefault(trigger), true))
        {
            // Clearing the trigger before starting makes one trigger start exactly one clip.
            animator.parameters[trigger] = false;
            StartCoroutine(Clip(hitbox, animationEvent));
        }
    }

    /// <summary>
    /// Timeline: 0.1 s before the hitbox turns on, 0.2 s active, 0.1 s more, then the animation
    /// event. That is 0.4 s in all, 20 frames at 50 a second.
    /// </summary>
    IEnumerator Clip(GameObject hitbox, string animationEvent)
    {
        yield return new WaitForSeconds(0.1f);
        hitbox.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        hitbox.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        // Sends the event name to the fighter object, as Unity does when a clip reaches its
        // animation event.
        gameObject.SendMessage(animationEvent);
    }
}
