// The engine's part of a start, which Unity would do: builds the title scene as its scene file would
// hold it (blank placeholder art), registers the twelve stage scenes, runs the player loop and takes
// typed taps, one a line: "NAME args…" calls GameManager.NAME, "wait SECONDS" lets time pass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class TitleScene
{
    /// <summary>
    /// DeclaredOnly limits every lookup to fields declared on the object's own runtime type, so
    /// fields that a base class declares are neither found by Field and Set nor filled by Fill.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    //配列の長さ（コードが使う分）
    static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
    {
        { "clipBGM", 8 }, { "myItemSP", 4 }, { "checks", 4 }, { "plate", 12 }, { "shadows", 4 }, { "materials", 2 }, { "walls", 4 },
    };

    //最初は隠れているオブジェクト
    static readonly string[] hidden =
    {
        "SelectUI", "StageUI", "ClearUI", "GameOverUI", "ConfirmUI", "HintUI", "BB", "textBox", "hideButton", "NextButton",
        "timeFrame", "objDialog", "black", "setting", "credit", "background",
    };

    /// <summary>
    /// Builds the title scene's GameManager with every object it references, hides what starts
    /// hidden, fills in the data the scene file would carry, and registers a builder for each of
    /// the twelve stage scenes.
    /// </summary>
    public static GameManager Build()
    {
        GameManager gm = null;
        // Console output goes to TextWriter.Null while the scene is assembled, so the setup's own
        // messages are not shown.
        Quietly(() =>
        {
            gm = new GameObject("GameManager").AddComponent<GameManager>();
            Fill(gm);
            foreach (string f in hidden)
                Field<GameObject>(gm, f).SetActive(false);
            // The four slot checks and twelve stage plates, sized by the lengths table, start
            // hidden too.
            foreach (GameObject g in Field<GameObject[]>(gm, "checks").Concat(Field<GameObject[]>(gm, "plate")))
                g.SetActive(false);
            OpEd oped = Field<OpEd>(gm, "oped");
            Field<GameObject>(oped, "opScreen").SetActive(false);
            Field<GameObject>(oped, "edScreen").SetActive(false);
            Field<UIButton>(gm, "edBtn").isEnabled = false;
            AudioClip[] bgm = Field<AudioClip[]>(gm, "clipBGM");
            // Each clip is named after the PlayAudio value with the same index, so the current
            // track can be read back by name; for example, clip 0 gets the name of (PlayAudio)0.
            for (int i = 0; i < bgm.Length; i++)
                bgm[i].name = ((GameManager.PlayAudio)i).ToString();
            gm.playAudio = GameManager.PlayAudio.stop;
            // The item list is indexed by item id: 0 is the key, 1 the driver and 2 the memo,
            // which sets materialFlag and a material instead of a mesh.
            gm.ItemDatas = new[]
            {
                new ItemData { name = "key", ItemSpName = "item_key", ItemMaterial = 0, ItemMesh = new Mesh { name = "keyMesh" }, ItemPRotate = new Vector3(0, 90, 0), ItemPScale = 1.5f, ItemInfo = "古びた鍵。", ItemRAT = "鍵を見つけた！", ItemRAS = 1 },
                new ItemData { name = "driver", ItemSpName = "item_driver", ItemMaterial = 1, ItemMesh = new Mesh { name = "driverMesh" }, ItemPScale = 1f, ItemInfo = "ドライバー。", ItemRAT = "ドライバーを見つけた！", ItemRAS = 2 },
                new ItemData { name = "memo", ItemSpName = "item_memo", materialFlag = true, material = new Material { name = "memoMaterial" }, ItemInfo = "数字が書いてある。", ItemRAT = "メモを拾った。", ItemRAS = 1 },
            };
            // Each talk array pairs index by index with its SP array of character numbers.
            Set(gm, "first", new[] { "ここはどこ…？", "閉じ込められたみたい。", "出口を探そう！" });
            Set(gm, "firstSP", new[] { 1, 2, -1 });
            Set(gm, "eleven", new[] { "あと少しだね。", "がんばろう！" });
            Set(gm, "elevenSP", new[] { 2, 1 });
            Set(gm, "last", new[] { "最後の部屋だ。", "時間を計っておこう。" });
            Set(gm, "lastSP", new[] { 1, -1 });
            // There are thirteen entries, so a stage number from 1 to 12 indexes its hint
            // directly.
            Set(gm, "hint", Enumerable.Range(0, 13).Select(i => "ステージ" + i + "のヒント").ToArray());
            // Numbered buttons stand for the pressed button that Tap looks up by name for methods
            // taking no arguments; the names 1 to 3 occur in both sets.
            for (int i = 1; i <= 12; i++)
                new GameObject(i.ToString()).AddComponent<UIButton>();
            for (int i = 0; i < 4; i++)
                new GameObject(i.ToString()).AddComponent<UIButton>();
        });

        //ステージシーン：ギミックと四つの壁
        for (int n = 1; n <= 12; n++)
        {
            // A fresh copy is made on each pass; otherwise every lambda would capture the one loop
            // variable and see 13.
            int stage = n;
            // Stored as a builder keyed by stage number, for the engine to run when that stage
            // scene is loaded.
            Engine.Scenes[stage] = () => Quietly(() =>
            {
                Gimmicks g = new GameObject("stage" + stage).AddComponent<Gimmicks>();
                Fill(g);
                // Only walls0 stays visible, matching the starting wallNum of 0.
                foreach (GameObject wall in Field<GameObject[]>(g, "walls").Skip(1))
                    wall.SetActive(false);
            });
        }
        return gm;
    }

    public static T Field<T>(object target, string name)
    {
        // GetField gives null for an unknown or inherited name, which makes this throw
        // NullReferenceException; a wrong T throws InvalidCastException.
        return (T)target.GetType().GetField(name, Fields).GetValue(target);
    }

    static void Set(object target, string name, object value)
    {
        target.GetType().GetField(name, Fields).SetValue(target, value);
    }

    //参照先を一つずつ作る（フィールド名のオブジェクト）
    static void Fill(Component target)
    {
        foreach (FieldInfo f in target.GetType().GetFields(Fields))
        {
            Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            // Only UnityEngine.Object fields are made; ints, strings and the like keep their
            // values, Gimmicks comes from each stage scene and ItemData is set by Build.
            if (!typeof(Object).IsAssignableFrom(t) || t == typeof(Gimmicks) || t == typeof(ItemData))
                continue;
            if (!f.FieldType.IsArray)
            {
                // Each object takes its field's name, which is how the printed changes and the
                // tests identify it.
                f.SetValue(target, Make(t, f.Name));
            }
            else if (lengths.TryGetValue(f.Name, out int n))
            {
                // Arrays are made only for names listed in lengths, at that length, and any other
                // array field is left as it was; elements are named field plus index, for example
                // walls0 to walls3.
                Array a = Array.CreateInstance(t, n);
                for (int i = 0; i < n; i++)
                    a.SetValue(Make(t, f.Name + i), i);
                f.SetValue(target, a);
            }
        }
    }

    static Object Make(Type t, string name)
    {
        if (t == typeof(GameObject))
            return new GameObject(name);
        if (t == typeof(Transform))
            return new GameObject(name).transform;
        if (typeof(Component).IsAssignableFrom(t))
        {
            Component c = new GameObject(name).AddComponent(t);
            // Only the game's own components are filled in turn, for example OpEd's opScreen and
            // edScreen; engine and stub components are left as they come.
            if (t.Assembly == typeof(GameManager).Assembly)
                Fill(c);
            return c;
        }
        // Assets such as AudioClip, Material or Mesh come from their parameterless constructor.
        Object o = (Object)Activator.CreateInstance(t);
        o.name = name;
        return o;
    }

    static void Quietly(Action build)
    {
        TextWriter console = Console.Out;
        Console.SetOut(TextWriter.Null);
        build();
        Console.SetOut(console);
    }

    //タップ一つ：メソッドを呼び、1フレーム進める
    public static object Tap(GameManager gm, string line)
    {
        // Runs of spaces are dropped; a blank line would fail on w[0], which is why Main skips
        // blank lines.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w[0] == "wait")
        {
            // Parsed with the invariant culture, so 0.5 reads the same under any locale.
            Engine.Step(float.Parse(w[1], CultureInfo.InvariantCulture));
            return null;
        }
        try
        {
            // Matched only by name and parameter count, one parameter per word after the name; the
            // first method that fits is taken.
            MethodInfo m = typeof(GameManager).GetMethods().FirstOrDefault(x => x.Name == w[0] && x.GetParameters().Length == w.Length - 1);
            // With no fitting method and one word left, that word names the pressed button: a line
            // "X 2" for a method X() sets UIButton.current to the button named 2, and First throws
            // if no button has that name.
            if (m == null && w.Length == 2)
            {
                //引数なしのメソッドには押したボタンの名前
                m = typeof(GameManager).GetMethod(w[0], Type.EmptyTypes);
                UIButton.current = Object.FindObjectsOfType<UIButton>().First(b => b.name == w[1]);
            }
            if (m == null)
                throw new MissingMethodException("GameManager has no " + line);
            // Enum parameters are parsed by member name, for example Title; every other argument
            // is converted from text, for example true to bool or 3 to int, so no argument can
            // contain a space.
            object[] args = m.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, w[i + 1])
                : Convert.ChangeType(w[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            // DoNotWrapExceptions lets the game's own exception surface instead of a
            // TargetInvocationException.
            return m.Invoke(gm, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
        finally
        {
            // This runs in finally, so a frame still follows even when the call throws.
            Engine.Step(0);
        }
    }
}

static class Program
{
    /// <summary>
    /// Holds the last state printed for each widget, so only changes are shown.
    /// </summary>
    static readonly Dictionary<Object, string> screen = new Dictionary<Object, string>();

    static void Main()
    {
        GameManager gm = TitleScene.Build();
        // The first pass only records the built state; after the launch frame, the second pass
        // prints what that frame changed.
        ShowChanges(false);
        Engine.Step(0);
        ShowChanges(true);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
                continue;
            Console.WriteLine("> " + line);
            try
            {
                object result = TitleScene.Tap(gm, line);
                if (result != null)
                    Console.WriteLine("= " + result);
            }
            catch (Exception e)
            {
                // The error is logged, and the loop goes on with the next line.
                Debug.LogException(e);
            }
            ShowChanges(true);
        }
        //終了時に保存（Unityと同じ）
        PlayerPrefs.Save();
    }

    //ラベル・スプライト・ボタンの変わったものを出す
    static void ShowChanges(bool print)
    {
        foreach (UILabel l in Object.FindObjectsOfType<UILabel>())
            Show(l, "\"" + l.text + "\"", print);
        foreach (UISprite s in Object.FindObjectsOfType<UISprite>())
            Show(s, s.spriteName, print);
        foreach (UIButton b in Object.FindObjectsOfType<UIButton>())
            Show(b, b.isEnabled ? "enabled" : "disabled", print);
    }

    static void Show(Object o, string state, bool print)
    {
        // Prints a widget that was not seen before or whose state differs; the state is recorded
        // in either case.
        if (print && (!screen.TryGetValue(o, out string was) || was != state))
            Console.WriteLine("  " + o.name + ": " + state);
        screen[o] = state;
    }
}
