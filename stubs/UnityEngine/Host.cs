// Unity エンジン本体 (プレイヤーループ, メッセージ送信, シーン管理) の代役. ホスト (example, テスト) が呼ぶ入口.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		internal const string DontDestroyScene = "DontDestroyOnLoad";
		static readonly Dictionary<string, Action<GameObject>> scenes = new Dictionary<string, Action<GameObject>>();
		internal static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Action> sceneQueue = new List<Action>();
		static readonly List<string> loaded = new List<string>();
		static readonly List<(GameObject landscape, GameObject portrait)> layouts = new List<(GameObject, GameObject)>();
		internal static int building;
		static string activeScene = "", loadingScene;
		static bool quit, endOfFrame;
		static double time, unscaledTime;

		public static string ResourcesPath { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string DataPath => Path.GetDirectoryName(PlayerPrefs.FilePath);

		// Application.Quit が立てる. 立った時に OnApplicationQuit を送り, Unity の終了と同じくシーンのもの, 次に DontDestroyOnLoad のものを破棄する
		public static bool QuitRequested
		{
			get => quit;
			internal set
			{
				if (value && !quit)
				{
					quit = true;
					SendAll("OnApplicationQuit");
					foreach (var r in roots.OrderBy(r => r.scene == DontDestroyScene).ToArray()) DestroyNow(r);
				}
				quit = value;
			}
		}

		public static void RegisterScene(string name, Action<GameObject> build) => scenes[name] = build;
		// Resources のプレハブの中身 (パス -> 組み立て関数). 無ければ要求された型のコンポーネントだけを持つ
		public static void RegisterPrefab(string path, Action<GameObject> build) => prefabs[path] = build;
		// シーンの向きのイベントが切り替えるレイアウトの組 (横画面用, 縦画面用). シーンの組み立て関数が登録する
		public static void RegisterLayout(GameObject landscape, GameObject portrait) => layouts.Add((landscape, portrait));

		public static void Start(string firstScene, params Assembly[] assemblies)
		{
			// BeforeSceneLoad で作られた物は最初のシーンに入る
			activeScene = firstScene;
			RunInitializeOnLoadMethods(RuntimeInitializeLoadType.BeforeSceneLoad, assemblies);
			Load(firstScene, false);
			RunInitializeOnLoadMethods(RuntimeInitializeLoadType.AfterSceneLoad, assemblies);
		}

		public static void RunInitializeOnLoadMethods(RuntimeInitializeLoadType loadType, params Assembly[] assemblies)
		{
			foreach (var m in assemblies.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
				if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a && a.loadType == loadType)
					Invoke(() => m.Invoke(null, null));
		}

		public static void Step(int frames, float deltaTime)
		{
			for (var i = 0; i < frames; i++) Step(deltaTime);
		}

		public static void Step(float deltaTime = 1f / 60f)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			// No upper limit is applied to the frame delta, whereas Unity clamps Time.deltaTime to
			// Time.maximumDeltaTime.
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.smoothDeltaTime = Time.frameCount == 1 ? Time.deltaTime : Time.smoothDeltaTime + (Time.deltaTime - Time.smoothDeltaTime) * 0.2f;
			time += Time.deltaTime;
			unscaledTime += deltaTime;
			Time.realtimeSinceStartup = (float)unscaledTime;
			Input.BeginFrame();

			foreach (var b in Behaviours()) if (Live(b) && !b.started) { b.started = true; Send(b, "Start"); }
			// FixedUpdate runs exactly once per step whatever deltaTime is, whereas Unity runs it
			// zero or more times per frame to keep pace with Time.fixedDeltaTime.
			foreach (var b in Behaviours()) if (Live(b) && b.started) Send(b, "FixedUpdate");
			foreach (var b in Behaviours()) if (Live(b) && b.started) Send(b, "Update");
			RunCoroutines();
			foreach (var b in Behaviours()) if (Live(b) && b.started) Send(b, "LateUpdate");
			endOfFrame = true;
			RunCoroutines();
			endOfFrame = false;
			EndOfFrame();
			Input.EndFrame();
		}

		public static void Reset()
		{
			foreach (var r in roots.ToArray()) DestroyNow(r);
			destroyQueue.Clear(); sceneQueue.Clear(); coroutines.Clear(); scenes.Clear(); prefabs.Clear(); loaded.Clear(); layouts.Clear(); Resources.cache.Clear();
			activeScene = ""; loadingScene = null; building = 0; quit = false;
			time = unscaledTime = 0;
			Time.realtimeSinceStartup = Time.deltaTime = Time.unscaledDeltaTime = Time.smoothDeltaTime = 0f;
			Time.timeScale = 1f; Time.frameCount = 0;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
			Screen.orientation = ScreenOrientation.AutoRotation;
			Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = true;
			Input.Reset();
			// 使われずに残った支払いは次の起動に持ち越さない
			Purchasing.UnityPurchasing.TakePayment();
		}

		public static void Tap(Vector2 screenPosition) => Input.tap = screenPosition;
		public static void PressKey(KeyCode key) => Input.pressed.Add(key);
		public static void Pause(bool paused) => SendAll("OnApplicationPause", paused);
		// 端末の回転: Screen.orientation が AutoRotation で, その向きの Screen.autorotateTo* が立っているときだけ画面が回る
		public static void Rotate(DeviceOrientation orientation)
		{
			if (Screen.AutorotatesTo(orientation)) Turn(orientation);
		}

		// 画面の回転: 画面の縦横を合わせ, シーンの向きのイベントとして今の向きのレイアウトを有効にし, 聞き手の OnChangeDeviceOrientation を呼ぶ (その結線はシーンファイルにあり src には無い)
		internal static void Turn(DeviceOrientation orientation)
		{
			var portrait = orientation == DeviceOrientation.Portrait || orientation == DeviceOrientation.PortraitUpsideDown;
			if (portrait != Screen.height > Screen.width) Screen.SetResolution(Screen.height, Screen.width, true);
			SwitchLayouts();
			SendAll("OnChangeDeviceOrientation", orientation);
		}

		static void SwitchLayouts()
		{
			var portrait = Screen.height > Screen.width;
			layouts.RemoveAll(l => l.landscape.destroyed || l.portrait.destroyed);
			foreach (var (landscape, portraitLayout) in layouts.ToArray())
			{
				landscape.SetActive(!portrait);
				portraitLayout.SetActive(portrait);
			}
		}

		// ---- オブジェクトの状態とメッセージ ----

		internal static string CurrentScene => loadingScene ?? activeScene;

		static List<Behaviour> Behaviours()
		{
			var list = new List<Behaviour>();
			void Walk(GameObject go)
			{
				if (!go.activeInHierarchy) return;
				list.AddRange(go.components.OfType<Behaviour>());
				foreach (var t in go.transform.children) Walk(t.gameObject);
			}
			foreach (var r in roots.ToArray()) Walk(r);
			return list;
		}

		static bool Live(Behaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

		static void SendAll(string message, params object[] args)
		{
			foreach (var b in Behaviours()) if (Live(b)) Send(b, message, args);
		}

		// Unity と同じく private でも継承元でも探して呼ぶ. 例外はログに出して続ける
		internal static void Send(Behaviour b, string message, params object[] args)
		{
			var key = (b.GetType(), message);
			if (!methods.TryGetValue(key, out var m))
			{
				for (var t = b.GetType(); m == null && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
				methods[key] = m;
			}
			if (m != null) Invoke(() =>
			{
				if (m.Invoke(b, args) is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
			});
		}

		static void Invoke(Action a)
		{
			try { a(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// 階層の有効状態に合わせて Awake, OnEnable, OnDisable を送る (シーン構築中は構築後まで待つ)
		internal static void Refresh(GameObject go)
		{
			if (building > 0 || go.destroyed) return;
			foreach (var b in go.components.OfType<Behaviour>().ToArray()) Sync(b);
			foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void Sync(Behaviour b)
		{
			if (building > 0 || b.destroyed) return;
			if (b.gameObject.activeInHierarchy && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
			var on = !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
			if (on && !b.onEnabled) { b.onEnabled = true; Send(b, "OnEnable"); }
			else if (!on && b.onEnabled)
			{
				b.onEnabled = false;
				if (!b.gameObject.activeInHierarchy) StopCoroutines(b);
				Send(b, "OnDisable");
			}
		}

		internal static Component Find(Type type)
		{
			foreach (var b in roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Component>()))
				if (type.IsInstanceOfType(b)) return b;
			return null;
		}

		// ---- 破棄 ----

		internal static void QueueDestroy(Object o)
		{
			if (o != null && !destroyQueue.Contains(o)) destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject go)
			{
				var all = go.GetComponentsInChildren<Component>(true);
				go.active = false;
				foreach (var b in all.OfType<Behaviour>()) Sync(b);
				foreach (var c in all) Kill(c);
				foreach (var t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.destroyed = true;
				go.transform.Detach();
			}
			else if (o is Component c && !(o is Transform))
			{
				Kill(c);
				c.gameObject.components.Remove(c);
			}
			else if (!(o is Component)) o.destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c is Behaviour b)
			{
				b.enabledValue = false;
				Sync(b);
				StopCoroutines(b);
				if (b.awoken) Send(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		// フレームの終わり: 破棄とシーンの読み込み
		internal static void EndOfFrame()
		{
			while (destroyQueue.Count > 0 || sceneQueue.Count > 0)
			{
				while (destroyQueue.Count > 0)
				{
					var list = destroyQueue.ToArray();
					destroyQueue.Clear();
					foreach (var o in list) DestroyNow(o);
				}
				if (sceneQueue.Count > 0)
				{
					var op = sceneQueue[0];
					sceneQueue.RemoveAt(0);
					op();
				}
			}
		}

		// ---- シーン ----

		internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
		{
			if (!scenes.ContainsKey(name)) { Load(name, false); return null; }
			var op = new AsyncOperation();
			sceneQueue.Add(() => { Load(name, mode == LoadSceneMode.Single); op.isDone = true; });
			return op;
		}

		internal static AsyncOperation QueueUnload(string name)
		{
			if (!loaded.Contains(name))
			{
				Debug.LogError($"Scene '{name}' to unload is not loaded");
				return null;
			}
			var op = new AsyncOperation();
			sceneQueue.Add(() =>
			{
				loaded.Remove(name);
				foreach (var r in roots.Where(r => r.scene == name).ToArray()) DestroyNow(r);
				op.isDone = true;
			});
			return op;
		}

		static void Load(string name, bool single)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (single)
			{
				foreach (var r in roots.Where(r => r.scene != DontDestroyScene).ToArray()) DestroyNow(r);
				loaded.Clear();
				activeScene = name;
			}
			loaded.Add(name);
			var previous = loadingScene;
			loadingScene = name;
			building++;
			try
			{
				scenes[name](new GameObject(name));
				// 後から足されたシングルトンも参照できるように, 構築後にもう一度埋める
				foreach (var c in roots.Where(r => r.scene == name).ToArray().SelectMany(r => r.GetComponentsInChildren<Component>(true)))
					SerializedFill.Fill(c);
				// シーンの向きのイベント: 今の向きのレイアウトだけが有効
				SwitchLayouts();
			}
			catch (Exception e) { Debug.LogException(e); }
			finally { building--; loadingScene = previous; }
			foreach (var r in roots.Where(r => r.scene == name).ToArray()) Refresh(r);
			// シーンの向きのイベント: 読み込まれたシーンに今の向きを一度知らせる
			var orientation = Screen.width > Screen.height ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;
			foreach (var r in roots.Where(r => r.scene == name).ToArray())
				foreach (var b in r.GetComponentsInChildren<Behaviour>(false)) if (Live(b)) Send(b, "OnChangeDeviceOrientation", orientation);
		}

		// ---- コルーチン ----

		static void StopCoroutines(Behaviour owner)
		{
			foreach (var c in coroutines.Where(c => c.owner == owner).ToArray()) Stop(c);
		}

		internal static void Stop(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		static void RunCoroutines()
		{
			foreach (var c in coroutines.ToArray())
				if (!c.done && c.frame < Time.frameCount && c.endOfFrame == endOfFrame && (c.wait == null || c.wait())) Run(c);
		}

		// 次の yield まで進めて, 待つ条件を記録する
		internal static void Run(Coroutine c)
		{
			while (!c.done)
			{
				var e = c.stack.Peek();
				var more = false;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Stop(c); return; }
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) Stop(c);
					continue;
				}
				var y = e.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.endOfFrame = y is WaitForEndOfFrame;
				c.frame = Time.frameCount - (c.endOfFrame && !endOfFrame ? 1 : 0);
				var end = time + (y as WaitForSeconds)?.seconds ?? 0;
				c.wait = y switch
				{
					WaitForSeconds _ => () => time >= end - 1e-6,
					Coroutine other => () => other.done,
					AsyncOperation op => () => op.isDone,
					_ => null,
				};
				return;
			}
		}
	}
}
