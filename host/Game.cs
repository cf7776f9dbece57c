// The host that plays Unity's part: a fresh start, the player loop at 60 frames a second, and the typed commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using DG.Tweening;
using PiecePuzzle.Data;
using PiecePuzzle.Logic;
using PiecePuzzle.StageBuild;
using PiecePuzzle.UI;
using PiecePuzzle.Structs;
using PiecePuzzle.UI.Popup;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Object = UnityEngine.Object;

namespace PiecePuzzle.Host
{
    public static class Game
    {
        /// <summary>
        /// Each Tick advances the engine by this many seconds, so Wait turns seconds into frames at
        /// 60 a second.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        /// <summary>
        /// The assembly that holds MainScene: its types are the ones whose statics ResetStatics
        /// restores and whose runtime-initialize methods Boot runs, and Press looks here for static
        /// helpers.
        /// </summary>
        static readonly Assembly GameAssembly = typeof(MainScene).Assembly;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// The last touch position, starting at the centre of the 1080 by 1920 screen that Scenes
        /// builds; move interpolates from it and touch replaces it.
        /// </summary>
        static Vector2 _finger = new Vector2(540, 960);
        /// <summary>
        /// The Snapshot taken at the end of the previous Events call; Events compares a new
        /// Snapshot against it to find what changed.
        /// </summary>
        static Snapshot _last;
        /// <summary>
        /// Event lines collected between commands: Tick appends to it frame by frame, and Run hands
        /// it out after the command's own output and then clears it.
        /// </summary>
        static readonly StringBuilder _seen = new StringBuilder();

        /// <summary>A fresh start, as a new process gives: statics, engine and plug-ins reset, scenes registered, SplashScene loaded.</summary>
        public static void Boot(Action configure = null)
        {
            // Everything the previous run left is cleared before any scene loads: engine state,
            // running tweens, the logs that Snapshot counts from, and the random seed, fixed at 0
            // so each boot draws the same numbers.
            EngineHost.Reset();
            DOTween.KillAll();
            PluginStandIns.Reset();
            ResetStatics();
            Debug.Exceptions.Clear();
            ParticleSystem.PlayedLog.Clear();
            AudioSource.PlayedLog.Clear();
            UnityEngine.Random.InitState(0);
            _finger = new Vector2(540, 960);
            Scenes.Register();
            // nothing in the game sets the sheet loaders' table actions: the host takes what they load and prints it
            GSFU.StageInfoSheetUtil._loadAllStagesAction = rows => Received((object)rows);
            // The cast to object makes the whole table one params argument, so Received reports it
            // as one value instead of spreading an array over several.
            GSFU.CollectionSheetUtil.loadAllCollectionsAction = rows => Received((object)rows);
            // The caller's setup runs after the scenes are registered and before any
            // runtime-initialize method or scene, so it can change state the game's start-up code
            // will read.
            configure?.Invoke();
            // The true pass runs before SplashScene loads and the false pass after it.
            EngineHost.RunRuntimeInitializeMethods(GameAssembly, true);
            EngineHost.LoadScene("SplashScene");
            EngineHost.RunRuntimeInitializeMethods(GameAssembly, false);
            // The first Snapshot is taken after the splash scene is loaded, so loading it is not
            // reported as a change.
            _last = new Snapshot();
            _seen.Clear();
        }

        /// <summary>
        /// Captured on the first Boot only; every later Boot restores from this dictionary.
        /// </summary>
        static Dictionary<FieldInfo, object> _initialStatics;

        // the game's static fields back to the values they had when first initialised (Singleton<T> caches through the closed types
        // the game derives from); a plain C# singleton held in a readonly field gets the state of a new instance
        static void ResetStatics()
        {
            // Types with open generic parameters are skipped because their statics cannot be read;
            // closed generic bases from the game, such as Singleton<SomeManager>, are added since
            // each closed type has its own static fields and GetTypes does not list them.
            var types = GameAssembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToList();
            foreach (var t in types.ToArray())
                for (var b = t.BaseType; b != null; b = b.BaseType)
                    if (b.IsGenericType && !b.ContainsGenericParameters && b.Assembly == GameAssembly && !types.Contains(b)) types.Add(b);
            // DeclaredOnly reads each static once, on the type that declares it; const fields are
            // left out because they cannot be set.
            var fields = types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral).ToList();
            if (_initialStatics == null)
            {
                // Running every class constructor first makes the captured values the initialised
                // ones rather than the zero defaults.
                foreach (var t in types) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                // Readonly statics are not captured; those holding an instance of their own type
                // are reset below by copying fields instead.
                _initialStatics = fields.Where(f => !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
            }
            foreach (var pair in _initialStatics) pair.Key.SetValue(null, pair.Value);
            // A readonly static whose type is its declaring class, a reference type, is treated as
            // a plain singleton.
            foreach (var f in fields.Where(f => f.IsInitOnly && f.FieldType == f.DeclaringType && !f.FieldType.IsValueType))
            {
                var instance = f.GetValue(null);
                // The non-public constructor is allowed; the fresh object's instance fields are
                // copied into the existing one, so every reference to the held instance sees the
                // reset state.
                var fresh = Activator.CreateInstance(f.FieldType, true);
                foreach (var field in f.FieldType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    field.SetValue(instance, field.GetValue(fresh));
            }
        }

        public static void Tick(int frames = 1)
        {
            // what happened is noted frame by frame: a screen that comes and goes within one wait is seen too
            for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
            {
                EngineHost.Tick(FrameTime);
                Events(_seen);
            }
        }

        /// <summary>
        /// Seconds are rounded to frames with at least one: 2 s gives 120 frames, and 0.001 s
        /// rounds to 0 and is raised to 1.
        /// </summary>
        public static void Wait(float seconds) => Tick(Mathf.Max(1, Mathf.RoundToInt(seconds * 60f)));

        /// <summary>Runs one command line and returns what a person would see.</summary>
        public static string Run(string line)
        {
            var output = new StringBuilder();
            // A null separator splits on any whitespace; a blank line or one starting with '#'
            // does nothing and prints nothing.
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return "";
            try
            {
                Execute(words, output);
            }
            catch (Exception e)
            {
                // Methods that Press calls through reflection throw wrapped in
                // TargetInvocationException; unwrapping shows the game's own message.
                if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                output.AppendLine("error: " + e.Message);
            }
            // A last Events call catches what changed since the command's final frame, including
            // for show and quit, which tick nothing.
            Events(_seen);
            output.Append(_seen);
            _seen.Clear();
            return output.ToString();
        }

        static void Execute(string[] w, StringBuilder output)
        {
            // Every command that acts on the game ticks at least one frame, except show, wait with
            // its own count, and quit, so the game reacts before the output is gathered.
            switch (w[0])
            {
                case "wait": Wait(Float(w, 1)); break;
                case "touch":
                    // A touch presses at the new point and holds for 3 frames.
                    _finger = new Vector2(Float(w, 1), Float(w, 2));
                    Input.PressAt(_finger);
                    Tick(3);
                    break;
                case "move":
                    // The finger moves in 10 equal steps, one frame each: from (540, 960) to (540,
                    // 1060) it moves 10 units a frame.
                    var from = _finger;
                    _finger = new Vector2(Float(w, 1), Float(w, 2));
                    for (int i = 1; i <= 10; i++)
                    {
                        Input.MoveTo(from + (_finger - from) * (i / 10f));
                        Tick();
                    }
                    break;
                case "release": Input.Release(); Tick(3); break;
                case "press": Press(w, output); break;
                case "back": Input.PressKey(KeyCode.Escape); Tick(); break;
                // Only the word "on" pauses; any other word unpauses.
                case "pause": EngineHost.SetPause(Word(w, 1) == "on"); Tick(); break;
                case "show": Show(output); break;
                case "scene": EngineHost.LoadScene(Word(w, 1)); Tick(); break;
                // No frame is ticked; Program's loop ends because QuitRequested is set.
                case "quit": EngineHost.Quit(); break;
                default: throw new ArgumentException("unknown command '" + w[0] + "' (wait, touch, move, release, press, back, pause, show, scene, quit)");
            }
        }

        /// <summary>
        /// A missing argument is reported with the command's name.
        /// </summary>
        static string Word(string[] w, int i) => i < w.Length ? w[i] : throw new ArgumentException("'" + w[0] + "' needs more arguments");
        /// <summary>
        /// Parsing uses the invariant culture, so "0.5" reads the same on every machine.
        /// </summary>
        static float Float(string[] w, int i) => float.Parse(Word(w, i), Inv);

        #region press

        // press <Type>[#n].<Method> [args] | press <GameObjectName>.<Method> [args]
        static void Press(string[] w, StringBuilder output)
        {
            // The target splits at its last dot: "SelectStageScreen#1.OnPressedRemoveAdsButton"
            // gives who "SelectStageScreen", index 1 and that method.
            var target = Word(w, 1);
            var dot = target.LastIndexOf('.');
            if (dot < 0) throw new ArgumentException("press <Type>.<Method> [args]");
            var who = target.Substring(0, dot);
            var method = target.Substring(dot + 1);
            var args = w.Skip(2).ToArray();
            int? index = null;
            if (who.Contains('#'))
            {
                index = int.Parse(who.Substring(who.IndexOf('#') + 1), Inv);
                who = who.Substring(0, who.IndexOf('#'));
            }

            // Candidates are searched by exact type name, then by any base type's name, then by
            // GameObject name among objects that have the method; the first search that finds any
            // wins.
            var live = Object.FindObjectsOfType<MonoBehaviour>();
            var candidates = live.Where(m => m.GetType().Name == who).ToArray();
            if (candidates.Length == 0) candidates = live.Where(m => Bases(m.GetType()).Any(t => t.Name == who)).ToArray();
            if (candidates.Length == 0) candidates = live.Where(m => m.name == who && FindMethods(m.GetType(), method).Any()).ToArray();
            object instance;
            Type type;
            if (candidates.Length == 0)
            {
                // a static helper of the game (the sheet loaders)
                type = GameAssembly.GetTypes().FirstOrDefault(t => t.Name == who && t.IsAbstract && t.IsSealed)
                    ?? throw new ArgumentException("no active " + who);
                instance = null;
            }
            else
            {
                // several: the ones the person can see
                if (candidates.Length > 1 && candidates.Any(c => Visible(c.transform))) candidates = candidates.Where(c => Visible(c.transform)).ToArray();
                if (index == null && candidates.Length > 1)
                    throw new ArgumentException("several " + who + " are active: " + string.Join(", ", candidates.Select(c => c.name)) + " (use " + who + "#n or a name)");
                // Without an index the single candidate is used; an index past the list fails with
                // an out-of-range error that Run prints.
                instance = candidates[index ?? 0];
                type = instance.GetType();
            }

            var methods = FindMethods(type, method).Where(m => instance != null || m.IsStatic).ToArray();
            // When no method of that name exists at all, this check passes and the final "no
            // method" error is raised instead.
            if (methods.Length > 0 && !methods.Any(Pressable)) throw new ArgumentException(type.Name + "." + method + " is not a control's handler");
            // as the event system: nothing reaches a control that is hidden, disabled or under a non-interactable CanvasGroup
            var c = instance as MonoBehaviour;
            // SceneKit.Controls maps a handler to a separate button when the scene put one there;
            // otherwise the handler's own GameObject is checked.
            if (c != null && !Reachable(SceneKit.Controls.TryGetValue((c, method), out var control) ? control : c.gameObject))
                throw new ArgumentException(c.name + "." + method + ": its control is not interactable now");

            // Overloads are tried in reflection order; the first whose parameters take all the
            // words is called, and one frame is ticked after it.
            foreach (var m in methods.Where(Pressable))
            {
                if (!TryConvert(m.GetParameters(), args, out var values)) continue;
                var result = m.Invoke(m.IsStatic ? null : instance, values);
                // A returned IEnumerator is started as a coroutine on the instance instead of
                // being printed; other non-void results are printed after "->".
                if (result is IEnumerator routine && instance is MonoBehaviour mb) mb.StartCoroutine(routine);
                else if (m.ReturnType != typeof(void)) output.AppendLine("-> " + Describe(result));
                Tick();
                return;
            }
            throw new ArgumentException("no method " + type.Name + "." + method + " takes (" + string.Join(" ", args) + ")");
        }

        // what a finger or the editor's inspector reaches: the handlers of the scene's controls, StageBuildController's public methods,
        // the sheet loaders' load calls; a public getter only reads
        static bool Pressable(MethodInfo m) => m.IsPublic && (m.Name.StartsWith("get_") || (m.IsStatic
            ? m.DeclaringType.Name.EndsWith("SheetUtil") && m.Name.StartsWith("Load") && !m.Name.StartsWith("Loaded")
            : m.DeclaringType == typeof(StageBuildController) || m.Name != "OnPressedBackKey"
              && new[] { "OnPressed", "OnPrssed", "OnChanged", "OnBeginDrag", "OnEndDrag" }.Any(m.Name.StartsWith)));

        /// <summary>
        /// A control is reachable when active, not under a transparent CanvasGroup, its own Button
        /// (if any) interactable, and no CanvasGroup on it or any parent non-interactable.
        /// </summary>
        static bool Reachable(GameObject control) => control.activeInHierarchy && Visible(control.transform)
            && !(control.GetComponent<Button>() is Button b && !b.interactable)
            && !Bases(control.transform).Any(t => t.GetComponent<CanvasGroup>() is CanvasGroup g && !g.interactable);

        /// <summary>
        /// Yields the type itself first, then each base up to object.
        /// </summary>
        static IEnumerable<Type> Bases(Type t)
        {
            for (; t != null; t = t.BaseType) yield return t;
        }

        /// <summary>
        /// Yields the transform itself first, then each parent up to the root.
        /// </summary>
        static IEnumerable<Transform> Bases(Transform t)
        {
            for (; t != null; t = t.parent) yield return t;
        }

        /// <summary>
        /// All methods of that name are returned, overloads included; FlattenHierarchy adds
        /// inherited public and protected statics.
        /// </summary>
        static IEnumerable<MethodInfo> FindMethods(Type t, string name) =>
            t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).Where(m => m.Name == name);

        // words to the parameters: numbers, bools, strings, enums by name, Vector2 from two numbers, a component by its GameObject's name
        // (or the end of its path: GroupRoot/(0,1,0)), the event system's pointer data, a delegate by a pressable <Type>.<Method>, else
        // a callback that prints what it receives
        static bool TryConvert(ParameterInfo[] ps, string[] args, out object[] values)
        {
            // a indexes the next unused word; each parameter takes none, one or two words.
            values = new object[ps.Length];
            int a = 0;
            try
            {
                for (int i = 0; i < ps.Length; i++)
                {
                    var t = ps[i].ParameterType;
                    // A delegate takes the next word only when it contains a dot and names a
                    // handler; otherwise it gets a printer and uses no word.
                    if (typeof(Delegate).IsAssignableFrom(t))
                        values[i] = a < args.Length && args[a].Contains('.') ? Handler(t, args[a++]) : Printer(t);
                    else if (t == typeof(Vector2)) { values[i] = new Vector2(float.Parse(args[a], Inv), float.Parse(args[a + 1], Inv)); a += 2; }
                    else if (a >= args.Length && ps[i].HasDefaultValue) values[i] = ps[i].DefaultValue;
                    else if (t == typeof(UnityEngine.EventSystems.PointerEventData)) values[i] = new UnityEngine.EventSystems.PointerEventData();
                    else if (typeof(Component).IsAssignableFrom(t))
                    {
                        // The word gets a leading "/" and is matched against "/" plus the full
                        // path with spaces removed: "GroupRoot/(0,1,0)" finds "(0, 1, 0)" under
                        // GroupRoot, and the slash keeps "Root" from matching "GroupRoot"; no
                        // match makes this overload not fit.
                        var name = "/" + args[a++];
                        values[i] = Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => ("/" + FullPath(g.transform)).Replace(" ", "").EndsWith(name))?.GetComponent(t)
                            ?? throw new ArgumentException();
                    }
                    else if (t.IsEnum) values[i] = Enum.Parse(t, args[a++], true);
                    else values[i] = Convert.ChangeType(args[a++], t, Inv);
                }
                // Every word must be used; leftover words mean another overload should be tried.
                return a == args.Length;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }

        /// <summary>
        /// Names from the root down to t, joined by "/".
        /// </summary>
        static string FullPath(Transform t) => t.parent == null ? t.name : FullPath(t.parent) + "/" + t.name;

        // <Type>.<Method> of an active object, as a control would name it
        static Delegate Handler(Type t, string name)
        {
            // Unlike Press, only an exact type name is matched, and the first live object of that
            // type is used; the method is looked up by the delegate's parameter types so the right
            // overload is bound, and it must be pressable.
            var dot = name.LastIndexOf('.');
            var target = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => m.GetType().Name == name.Substring(0, dot))
                ?? throw new ArgumentException("no active " + name.Substring(0, dot));
            var method = target.GetType().GetMethod(name.Substring(dot + 1), t.GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray());
            if (method == null || !Pressable(method)) throw new ArgumentException();
            return Delegate.CreateDelegate(t, target, method);
        }

        // the game's caller that took what a sheet loader hands back is not here: the host prints it
        static Delegate Printer(Type t)
        {
            // An expression of the delegate's own type boxes each argument into an object array
            // and calls Received, so a delegate of any signature prints what it gets.
            var ps = t.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            var print = typeof(Game).GetMethod(nameof(Received), BindingFlags.Static | BindingFlags.NonPublic);
            return Expression.Lambda(t, Expression.Call(print, Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))))), ps).Compile();
        }

        // the row count and each row's index and name, a list of tables as its rows
        static void Received(params object[] values) => _seen.AppendLine("* received " + string.Join("; ", values.Select(v =>
        {
            var rows = Rows(v).ToArray();
            return rows.Length + " rows" + string.Concat(rows.Select((r, n) => (n == 0 ? ": " : ", ")
                + string.Join(" ", new[] { "index", "frameIndex", "stageName", "name" }.Select(f => r.GetType().GetField(f)?.GetValue(r)).Where(x => x != null))));
        })));

        /// <summary>
        /// Null gives no rows, a collection is flattened element by element, an object with a
        /// dataArray field gives that table's rows, and anything else is a single row.
        /// </summary>
        static IEnumerable<object> Rows(object v) => v == null ? Enumerable.Empty<object>()
            : v is IEnumerable list ? list.Cast<object>().SelectMany(Rows)
            : v.GetType().GetField("dataArray")?.GetValue(v) is object table ? Rows(table) : new[] { v };

        /// <summary>
        /// Collections other than strings print in brackets, null prints as "null".
        /// </summary>
        static string Describe(object o) => o is IEnumerable e && !(o is string) ? "[" + string.Join(", ", e.Cast<object>()) + "]" : o?.ToString() ?? "null";

        #endregion

        #region output

        // what the person sees on the screen now
        static void Show(StringBuilder o)
        {
            var screens = Object.FindObjectOfType<GameScreenManager>();
            var popups = Object.FindObjectOfType<PopupManager>();
            o.AppendLine("scene: " + EngineHost.ActiveScene);
            if (screens != null) o.AppendLine("screen: " + screens.CurrScreenType);
            if (popups?.PopupStack != null) o.AppendLine("popups: " + (popups.PopupStack.Count == 0 ? "none" : string.Join(" > ", popups.PopupStack)));
            // Coins appear only once user info is cached; the on-screen figure is read from
            // CoinArea's private _coinText for comparison.
            if (GameDataManager.userInfoCache != null)
                o.AppendLine("coins: " + GameDataManager.userInfoCache.coin + (Object.FindObjectOfType<CoinArea>() is CoinArea area ? " (shown " + Text(area, "_coinText") + ")" : ""));
            var controller = Object.FindObjectOfType<IngameController>();
            // Game lines appear only while the Ingame screen is current and its state machine
            // exists.
            if (screens != null && screens.CurrScreenType == Structs.ScreenType.Ingame && controller?.GameFsm != null)
            {
                o.AppendLine("game: " + controller.GetCurrState());
                // Only shapes with a cell list are listed, ordered by id so the output is stable.
                var shapes = Object.FindObjectsOfType<Shape>().Where(s => s.ShapeCellList != null).OrderBy(s => s.ShapeId).ToArray();
                // Board cells are enabled cells of exactly the base cell type that sit directly
                // under "boardRoot"; subclasses and cells elsewhere are not counted.
                var cells = Object.FindObjectsOfType<PiecePuzzle.Grid.RightTriGridCellBase>().Where(c => c.GetType() == typeof(PiecePuzzle.Grid.RightTriGridCellBase)
                    && c.CellEnabled && c.transform.parent.name == "boardRoot").ToArray();
                // a shape is landed while board cells hold its id (the tutorial only holds a cell, no shape is there)
                var held = cells.Where(c => c.IsLanded && shapes.Any(s => s.ShapeId == c.ShapeId)).ToArray();
                // Each shape line gives its cell positions rounded to pixels, with "landed" and
                // "fake" where they apply.
                foreach (var s in shapes)
                    o.AppendLine($"shape {s.ShapeId}{(held.Any(c => c.ShapeId == s.ShapeId) ? " landed" : "")}{(s.IsFakeShape ? " fake" : "")}: {string.Join(" ", s.ShapeCellList.Select(c => Xy(c.transform.position)))}");
                // Filled counts landed cells against all board cells; free lists the positions of
                // the rest.
                o.AppendLine($"board: {held.Length}/{cells.Length} filled; free {string.Join(" ", cells.Except(held).Select(c => Xy(c.transform.position)))}");
            }
            // the stage editor's pieces (EditPiece mode)
            foreach (var (p, n) in Object.FindObjectsOfType<ShapeForEditor>().Select((p, n) => (p, n)))
                o.AppendLine($"piece {n}{(p.IsFakeShape ? " fake" : "")}: {p.GetComponentsInChildren<Grid.RightTriGridCellForEditor>().Count(c => c.MeshRenderer.enabled)} cells at {Xy(p.transform.position)}");
            // UI texts are listed only when visible; the TextMeshPro texts below are not filtered
            // by Visible.
            foreach (var text in Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text) && Visible(t.transform)))
                o.AppendLine(Path(text.transform) + ": " + text.text);
            foreach (var text in Object.FindObjectsOfType<TMPro.TextMeshPro>().Where(t => !string.IsNullOrEmpty(t.text)))
                o.AppendLine(Path(text.transform) + ": " + text.text);
        }

        /// <summary>
        /// Reads the component's private Text field by name and returns its string.
        /// </summary>
        static string Text(Component c, string field) => ((Text)c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c)).text;
        /// <summary>
        /// Rounds to whole pixels: (540.4, 959.6) prints as (540, 960).
        /// </summary>
        static string Xy(Vector3 p) => "(" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")";

        // screens and popups are hidden by their CanvasGroup's alpha only
        static bool Visible(Transform t)
        {
            // A CanvasGroup with alpha at or below 0.01 on the transform or any parent hides it.
            for (; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha <= 0.01f) return false;
            return true;
        }

        // a canvas is left out: it holds every screen
        static string Path(Transform t) => t.parent == null || t.parent.parent == null && t.parent.GetComponent<Canvas>() != null ? t.name : Path(t.parent) + "/" + t.name;

        // what happened since the last command: screens, popups, links, shares, alerts, ads, purchases, errors
        sealed class Snapshot
        {
            /// <summary>
            /// Fields are read at construction: log sizes, so Events can skip entries already
            /// reported, and current screen, popups, share, alert and banner; Screen is null when
            /// there is no GameScreenManager.
            /// </summary>
            public readonly string Screen = Object.FindObjectOfType<GameScreenManager>()?.CurrScreenType.ToString();
            public readonly PopupType[] Popups = Object.FindObjectOfType<PopupManager>()?.PopupStack?.ToArray() ?? new PopupType[0];
            public readonly int Urls = Application.OpenedUrls.Count, Errors = Debug.Exceptions.Count;
            public readonly int Inters = IronSource.InterstitialsShown.Count, Videos = IronSource.RewardedVideosShown.Count;
            public readonly int Purchases = UnityEngine.Purchasing.FakeStore.PurchaseRequests.Count, Sounds = AudioSource.PlayedLog.Count;
            /// <summary>
            /// Share and Alert are kept as objects and compared by reference, so a new object
            /// counts as a new event even with the same content.
            /// </summary>
            public readonly object Share = NativeShare.LastShared, Alert = PaperPlaneTools.Alert.LastShown;
            public readonly bool Banner = IronSource.BannerShown;
            public readonly int Boards = NPBinding.GameServices.ShownLeaderboards.Count, Pushes = NPBinding.NotificationService.ScheduledNotifications.Count;
        }

        static void Events(StringBuilder o)
        {
            // With no earlier Snapshot both sides are taken now, so nothing is reported.
            var before = _last ?? new Snapshot();
            // _last is replaced on every call, so each call reports only what changed since the
            // previous one.
            var now = _last = new Snapshot();
            // A screen change is reported unless the new screen is unknown or None.
            if (now.Screen != before.Screen && now.Screen != null && now.Screen != nameof(ScreenType.None)) o.AppendLine("* screen: " + now.Screen);
            // Popups are compared as sets of types, so a type already on the stack that is pushed
            // again is not reported.
            foreach (var p in before.Popups.Except(now.Popups)) o.AppendLine("* popup closed: " + p);
            foreach (var p in now.Popups.Except(before.Popups)) o.AppendLine("* popup shown: " + p);
            foreach (var url in Application.OpenedUrls.Skip(before.Urls)) o.AppendLine("* opened " + url);
            if (now.Share != before.Share && NativeShare.LastShared is NativeShare s)
                o.AppendLine("* shared " + string.Join(", ", s.Files) + (s.Text != null ? ": " + s.Text : ""));
            if (now.Alert != before.Alert && PaperPlaneTools.Alert.LastShown is PaperPlaneTools.Alert a) o.AppendLine("* alert: " + a.Title + " - " + a.Message);
            foreach (var ad in IronSource.InterstitialsShown.Skip(before.Inters)) o.AppendLine("* interstitial ad: " + ad);
            foreach (var ad in IronSource.RewardedVideosShown.Skip(before.Videos)) o.AppendLine("* reward video ad: " + ad);
            // The banner is reported only when its state flips.
            if (now.Banner != before.Banner) o.AppendLine("* banner ad " + (now.Banner ? "shown" : "hidden"));
            foreach (var b in NPBinding.GameServices.ShownLeaderboards.Skip(before.Boards)) o.AppendLine("* leaderboard shown: " + b);
            // Reports the new total whenever the scheduled count changes in either direction.
            if (now.Pushes != before.Pushes) o.AppendLine("* local notifications scheduled: " + now.Pushes);
            foreach (var p in UnityEngine.Purchasing.FakeStore.PurchaseRequests.Skip(before.Purchases)) o.AppendLine("* store: buy " + p);
            // Each log entry is a verb and the rest, split at the first space: "oneshot" is a
            // sound, "play" and "unpause" are music, and any other verb is music off.
            foreach (var w in AudioSource.PlayedLog.Skip(before.Sounds).Select(p => p.Split(' ', 2)))
                o.AppendLine((w[0] == "oneshot" ? "* sound: " : w[0] == "play" || w[0] == "unpause" ? "* music: " : "* music off: ") + w[1]);
            // Only the first line of the stack trace is kept.
            foreach (var e in Debug.Exceptions.Skip(before.Errors)) o.AppendLine("* exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
            // Once quit is requested this line is added on every call.
            if (EngineHost.QuitRequested) o.AppendLine("* the game quit");
        }

        #endregion
    }
}
