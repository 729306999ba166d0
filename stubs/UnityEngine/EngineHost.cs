// Stand-in for the Unity engine: the host's handle on the engine (frame loop, scenes, prefabs, resources, input).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<Component> s_Scripts = new List<Component>();
		static List<Component> s_StartQueue = new List<Component>();
		static List<GameObject> s_Deferred = new List<GameObject>();
		internal static int s_DeferDepth;
		internal static int s_StepIndex;
		internal static bool s_InStep;
		static int s_LoadDepth;
		static List<Object> s_PendingDestroys = new List<Object>();
		static List<KeyValuePair<Object, float>> s_DelayedDestroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		internal static List<string> s_SceneOrder = new List<string>();
		static List<KeyValuePair<string, bool>> s_PendingLoads = new List<KeyValuePair<string, bool>>();
		internal static Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();

		// Hooks for the engine's own parts (pointer, physics, animation): each frame after the fixed steps and
		// before Update; after each FixedUpdate pass; after Update and coroutines, before LateUpdate; on Reset.
		public static event Action BeforeUpdate;
		public static event Action OnFixedStep;
		public static event Action AfterUpdate;
		public static event Action OnReset;

		public static bool QuitRequested { get; internal set; }

		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
			s_Scenes[name] = build;
		}

		public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

		public static void RegisterResource(string path, Object asset) { s_Resources[path] = asset; }

		public static void SetMousePosition(Vector3 screen) { Input.s_MousePosition = new Vector3(screen.x, screen.y, 0f); }
		public static void SetMouseButton(int button, bool pressed) { Input.SetButton(button, pressed); }
		public static void SetKey(KeyCode key, bool pressed) { Input.SetKey(key, pressed); }
		public static void SetAxis(string name, float v) { Input.s_Axes[name] = v; }
		public static void SetTouches(Touch[] t) { Input.s_Touches = t ?? new Touch[0]; }
		public static void SetAcceleration(Vector3 a) { Input.s_Acceleration = a; Input.s_HasAccelerometer = true; }

		public static void Step()
		{
			s_StepIndex++;
			s_InStep = true;
			try
			{
				Time.BeginFrame();
				RunStarts();
				while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1e-5f)
				{
					Time.s_FixedTime += Time.s_FixedDeltaTime;
					Time.s_InFixed = true;
					try
					{
						RunStarts();
						int n = s_Scripts.Count;
						for (int i = 0; i < n; i++)
						{
							var c = s_Scripts[i];
							if (Runs(c) && c.m_Messages.FixedUpdate != null) MessageTable.Send(c, c.m_Messages.FixedUpdate);
						}
						Hook(OnFixedStep);
						Coroutines.Resume(Coroutine.Wait.FixedUpdate);
					}
					finally { Time.s_InFixed = false; }
				}
				Hook(BeforeUpdate);
				RunStarts();
				int count = s_Scripts.Count;
				for (int i = 0; i < count; i++)
				{
					var c = s_Scripts[i];
					if (Runs(c) && c.m_Messages.Update != null) MessageTable.Send(c, c.m_Messages.Update);
				}
				Coroutines.Resume(Coroutine.Wait.Frame);
				Hook(AfterUpdate);
				count = s_Scripts.Count;
				for (int i = 0; i < count; i++)
				{
					var c = s_Scripts[i];
					if (Runs(c) && c.m_Messages.LateUpdate != null) MessageTable.Send(c, c.m_Messages.LateUpdate);
				}
				Camera.RenderAll();
				Coroutines.Resume(Coroutine.Wait.EndOfFrame);
				// Destruction here comes after rendering and end-of-frame coroutines, whereas
				// Unity destroys objects before the frame is rendered.
				ProcessDestroys();
				var loads = s_PendingLoads.ToArray();
				s_PendingLoads.Clear();
				foreach (var l in loads) DoLoad(l.Key, l.Value);
				Input.EndFrame();
				s_Objects.RemoveAll(g => g.m_Destroyed || g.m_IsAsset);
				s_Scripts.RemoveAll(c => c.m_Destroyed || c.m_GameObject.m_IsAsset);
				Time.s_FrameCount++;
			}
			finally { s_InStep = false; }
		}

		public static void Run(float seconds)
		{
			float scaled = 0f, unscaled = 0f;
			do
			{
				Step();
				scaled += Time.deltaTime;
				unscaled += Time.unscaledDeltaTime;
			}
			while (Time.timeScale != 0f ? scaled < seconds - 1e-4f : unscaled < seconds - 1e-4f);
		}

		public static void Reset()
		{
			// Live objects go as in a scene change (OnDisable/OnDestroy), so the game's registries forget them.
			s_DeferDepth = 0;
			foreach (var go in s_Objects.ToArray())
				if (!go.m_Destroyed && !go.m_IsAsset && go.transform.m_Parent == null) DestroyNow(go);
			foreach (var go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (var c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Scripts.Clear();
			s_StartQueue.Clear();
			s_Deferred.Clear();
			s_DeferDepth = 0;
			s_LoadDepth = 0;
			s_PendingDestroys.Clear();
			s_DelayedDestroys.Clear();
			s_PendingLoads.Clear();
			Coroutines.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Load();
			Application.s_LoadedLevelName = "";
			Application.s_LoadedLevel = -1;
			QuitRequested = false;
			Hook(OnReset);
		}

		static void Hook(Action a)
		{
			if (a == null) return;
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static bool Runs(Component c) { return c.m_Started && c.m_EnabledCalled && !c.m_Destroyed && !c.m_GameObject.m_IsAsset; }

		internal static IEnumerable<GameObject> LiveObjects()
		{
			for (int i = 0; i < s_Objects.Count; i++)
			{
				var go = s_Objects[i];
				if (!go.m_Destroyed && !go.m_IsAsset) yield return go;
			}
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static void MakeAsset(GameObject root)
		{
			foreach (var go in root.Subtree(true))
			{
				go.m_IsAsset = true;
				s_Objects.Remove(go);
				foreach (var c in go.m_Components) s_Scripts.Remove(c);
			}
		}

		// Lifecycle -------------------------------------------------------------------------------

		internal static void ComponentAdded(Component c)
		{
			var go = c.m_GameObject;
			c.m_Messages = MessageTable.For(c.GetType());
			if (go.m_IsAsset) return;
			if (c.m_Messages.HasFrameMessages) s_Scripts.Add(c);
			if (!go.activeInHierarchy) return;
			if (s_DeferDepth > 0) Defer(go);
			else AwakeAndEnable(c);
		}

		static void Defer(GameObject go)
		{
			if (go.m_DeferQueued) return;
			go.m_DeferQueued = true;
			s_Deferred.Add(go);
		}

		// Awake and OnEnable of the objects built while messages were deferred, in creation order.
		internal static void FlushDeferred()
		{
			while (s_Deferred.Count > 0)
			{
				var list = s_Deferred.ToArray();
				s_Deferred.Clear();
				Array.Sort(list, (a, b) => a.m_InstanceID.CompareTo(b.m_InstanceID));
				foreach (var go in list) go.m_DeferQueued = false;
				foreach (var go in list)
					if (!go.m_Destroyed && !go.m_IsAsset && go.activeInHierarchy)
						foreach (var c in go.m_Components.ToArray()) AwakeAndEnable(c);
			}
		}

		static void AwakeAndEnable(Component c)
		{
			var go = c.m_GameObject;
			if (c.m_Destroyed || go.m_IsAsset || !go.activeInHierarchy) return;
			if (c.m_Messages == null) c.m_Messages = MessageTable.For(c.GetType());
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				c.EngineAwake();
				MessageTable.Send(c, c.m_Messages.Awake);
			}
			if (c is Behaviour b && b.m_Enabled && !c.m_EnabledCalled && !c.m_Destroyed && go.activeInHierarchy)
			{
				c.m_EnabledCalled = true;
				c.EngineEnable();
				MessageTable.Send(c, c.m_Messages.OnEnable);
				if (!c.m_Started && !c.m_StartQueued && c.m_Messages.HasFrameMessages)
				{
					c.m_StartQueued = true;
					s_StartQueue.Add(c);
				}
			}
		}

		static void Disable(Component c)
		{
			c.m_EnabledCalled = false;
			c.EngineDisable();
			MessageTable.Send(c, c.m_Messages.OnDisable);
		}

		static void RunStarts()
		{
			while (s_StartQueue.Count > 0)
			{
				var list = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (var c in list)
				{
					c.m_StartQueued = false;
					if (c.m_Destroyed || c.m_Started || !c.m_EnabledCalled || c.m_GameObject.m_IsAsset) continue;
					c.m_Started = true;
					MessageTable.Send(c, c.m_Messages.Start);
				}
			}
		}

		// The object and its descendants that are active themselves (the part that goes active/inactive with it).
		static List<GameObject> Branch(GameObject root)
		{
			var l = new List<GameObject>();
			var stack = new Stack<Transform>();
			stack.Push(root.transform);
			while (stack.Count > 0)
			{
				var t = stack.Pop();
				l.Add(t.m_GameObject);
				for (int i = t.m_Children.Count - 1; i >= 0; i--)
					if (t.m_Children[i].m_GameObject.m_ActiveSelf) stack.Push(t.m_Children[i]);
			}
			return l;
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (go.m_IsAsset || go.m_Destroyed) return;
			if (active)
			{
				foreach (var g in Branch(go))
				{
					if (s_DeferDepth > 0) { Defer(g); continue; }
					foreach (var c in g.m_Components.ToArray()) AwakeAndEnable(c);
				}
			}
			else
			{
				foreach (var g in Branch(go))
					foreach (var c in g.m_Components.ToArray())
					{
						if (c.m_EnabledCalled) Disable(c);
						if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
					}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			var go = b.m_GameObject;
			if (go == null || go.m_IsAsset || b.m_Destroyed || !go.activeInHierarchy) return;
			if (b.m_Enabled)
			{
				if (s_DeferDepth > 0 && !b.m_Awoken) Defer(go);
				else AwakeAndEnable(b);
			}
			else if (b.m_EnabledCalled) Disable(b);
		}

		// Destruction -----------------------------------------------------------------------------

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t > 0f) s_DelayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (!s_PendingDestroys.Contains(obj)) s_PendingDestroys.Add(obj);
		}

		static void ProcessDestroys()
		{
			for (int i = 0; i < s_DelayedDestroys.Count; i++)
				if (s_DelayedDestroys[i].Value <= Time.time + 1e-5f)
				{
					s_PendingDestroys.Add(s_DelayedDestroys[i].Key);
					s_DelayedDestroys.RemoveAt(i--);
				}
			for (int pass = 0; pass < 8 && s_PendingDestroys.Count > 0; pass++)
			{
				var list = s_PendingDestroys.ToArray();
				s_PendingDestroys.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			bool live = !go.m_IsAsset;
			if (live && go.activeInHierarchy)
				foreach (var g in Branch(go))
					foreach (var c in g.m_Components.ToArray())
						if (c.m_EnabledCalled && !c.m_Destroyed) Disable(c);
			var all = new List<GameObject>(go.Subtree(true));
			if (live)
				foreach (var g in all)
					foreach (var c in g.m_Components.ToArray())
						if (c.m_Awoken && !c.m_Destroyed)
						{
							c.EngineDestroy();
							MessageTable.Send(c, c.m_Messages.OnDestroy);
						}
			foreach (var g in all)
			{
				g.m_Destroyed = true;
				foreach (var c in g.m_Components) c.m_Destroyed = true;
			}
			var p = go.transform.m_Parent;
			if (p != null) p.m_Children.Remove(go.transform);
			go.transform.m_Parent = null;
		}

		static void DestroyComponent(Component c)
		{
			if (!c.m_GameObject.m_IsAsset)
			{
				if (c.m_EnabledCalled) Disable(c);
				if (c.m_Awoken)
				{
					c.EngineDestroy();
					MessageTable.Send(c, c.m_Messages.OnDestroy);
				}
			}
			c.m_Destroyed = true;
			c.m_GameObject.m_Components.Remove(c);
		}

		// Scenes ----------------------------------------------------------------------------------

		internal static void RequestLoad(string name, bool additive)
		{
			if (s_InStep || s_LoadDepth > 0) s_PendingLoads.Add(new KeyValuePair<string, bool>(name, additive));
			else DoLoad(name, additive);
		}

		static void DoLoad(string name, bool additive)
		{
			Action build;
			if (name == null || !s_Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			int index = s_SceneOrder.IndexOf(name);
			Debug.Log((additive ? "Loading scene (additive) " : "Loading scene ") + name);
			s_LoadDepth++;
			try
			{
				if (!additive)
				{
					foreach (var go in s_Objects.ToArray())
						if (!go.m_Destroyed && !go.m_IsAsset && go.transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
					Application.s_LoadedLevelName = name;
					Application.s_LoadedLevel = index;
					Time.s_LevelLoadTime = Time.s_Time;
				}
				s_DeferDepth++;
				try { build(); }
				catch (Exception e) { Debug.LogException(e); }
				finally { s_DeferDepth--; }
				if (s_DeferDepth == 0) FlushDeferred();
				if (!additive)
					foreach (var go in s_Objects.ToArray())
						if (!go.m_Destroyed && !go.m_IsAsset && go.activeInHierarchy)
							foreach (var c in go.m_Components.ToArray())
								if (c.m_Messages != null && c.m_Messages.OnLevelWasLoaded != null && !c.m_Destroyed)
									MessageTable.Send(c, c.m_Messages.OnLevelWasLoaded, index);
			}
			finally { s_LoadDepth--; }
		}

		internal static void Quit()
		{
			foreach (var go in s_Objects.ToArray())
				if (!go.m_Destroyed && !go.m_IsAsset)
					foreach (var c in go.m_Components.ToArray())
						if (c.m_Messages != null && c.m_Messages.OnApplicationQuit != null) MessageTable.Send(c, c.m_Messages.OnApplicationQuit);
			QuitRequested = true;
		}
	}
}
