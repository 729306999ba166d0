// The start's typed commands (DESIGN.md): wait, click, drag, press, move, release, tap, type, set, key, scroll, tilt, show, quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Reads one text command at a time and drives the running game through EngineHost and Unity's
/// event system. Every command that breaks out of the switch gets exactly one frame step
/// afterwards, so the game sees the input in that frame. Argument errors are written to output and
/// do not stop the run.
/// </summary>
public class Commands
{
	/// <summary>
	/// Unknown commands, argument errors and the show listing are written here; it is set once, in
	/// the constructor.
	/// </summary>
	private readonly TextWriter output;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	/// <summary>Runs one command line; false on quit.</summary>
	public bool Execute(string line)
	{
		// Empty entries are removed, so words may be separated by runs of spaces. A blank line, or
		// one whose first word starts with #, is skipped and does not quit.
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		try
		{
			// Wait, key, show and unknown commands return early because they step frames
			// themselves or need no step. The other commands break and share the Step below. A
			// missing argument makes words[n] throw IndexOutOfRangeException, which is caught
			// below.
			switch (words[0])
			{
				case "wait": Wait(Number(words[1])); return true;
				case "click": Click(Find(words[1])); break;
				case "drag": Drag(Find(words[1]), World(words[2], words[3])); break;
				case "press": Pointer(World(words[1], words[2]), true); break;
				case "move": Pointer(World(words[1], words[2]), null); break;
				case "release": Pointer(Input.mousePosition, false); break;
				// The press is set and one frame lets the game see the button down. The release
				// uses Input.mousePosition, which is where the press moved the pointer. The shared
				// Step below then shows the release.
				case "tap":
					Pointer(World(words[1], words[2]), true);
					EngineHost.Step();
					Pointer(Input.mousePosition, false);
					break;
				// Words from the third onward are joined with single spaces, so "type Name a   b"
				// enters "a b".
				case "type": Type(Find(words[1]), string.Join(" ", words.Skip(2))); break;
				case "set": Set(Find(words[1]), words[2]); break;
				case "key": Key(words[1]); return true;
				case "scroll": EngineHost.SetAxis("Mouse ScrollWheel", Number(words[1])); break;
				case "tilt": EngineHost.SetAcceleration(new Vector3(Number(words[1]), Number(words[2]), Number(words[3]))); break;
				// Without a name, show lists every active root object.
				case "show": Show(words.Length > 1 ? Find(words[1]) : null); return true;
				case "quit": return false;
				default: output.WriteLine("unknown command: " + words[0]); return true;
			}
		}
		catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
		{
			output.WriteLine(words[0] + ": " + e.Message);
			return true;
		}
		EngineHost.Step();
		return true;
	}

	/// <summary>Runs S seconds of game time (EngineHost.Run), frame by frame no faster than the clock, as Unity would: the game's timers read the clock.</summary>
	private static void Wait(float seconds)
	{
		// The stopwatch measures real time from the call. The unscaled deltas are summed, and
		// whenever the sum runs ahead of the stopwatch the thread sleeps. For example, if a frame
		// reports 0.02 s but only 0.005 s has passed, it sleeps about 0.015 s, so frames never
		// outrun the wall clock.
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		float scaled = 0f, unscaled = 0f;
		do
		{
			EngineHost.Step();
			scaled += Time.deltaTime;
			unscaled += Time.unscaledDeltaTime;
			double ahead = unscaled - clock.Elapsed.TotalSeconds;
			if (ahead > 0)
				System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
		while (Time.timeScale != 0f ? scaled < seconds - 1e-4f : unscaled < seconds - 1e-4f);
	}

	private static float Number(string text)
	{
		// The invariant culture makes "0.5" parse the same on any locale. A comma decimal such as
		// "0,5" raises FormatException.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	private static Vector3 World(string x, string y)
	{
		// The world point (x, y, 0) is projected through Camera.main into screen pixels, which is
		// the space that mouse positions use.
		return Camera.main.WorldToScreenPoint(new Vector3(Number(x), Number(y), 0));
	}

	/// <summary>An active object by its path from a root ("UI/Canvas/CheckServer/Retry"), or by the end of its path.</summary>
	public static GameObject Find(string path)
	{
		// A match is the whole path, or a suffix that follows a slash. So "Retry" matches
		// "UI/Canvas/CheckServer/Retry" but "etry" does not. Among several matches the shortest
		// path wins.
		GameObject found = GameObject.FindObjectsOfType<Transform>()
			.Where(t => t.gameObject.activeInHierarchy)
			.Select(t => t.gameObject)
			.Where(g => PathOf(g) == path || PathOf(g).EndsWith("/" + path))
			.OrderBy(g => PathOf(g).Length)
			.FirstOrDefault();
		if (found == null)
			throw new ArgumentException("no active object " + path);
		return found;
	}

	private static string PathOf(GameObject go)
	{
		// Walks up through the parents, putting each name and a slash in front. Retry under
		// CheckServer under Canvas under UI gives "UI/Canvas/CheckServer/Retry".
		Transform t = go.transform;
		string path = t.name;
		while ((t = t.parent) != null)
			path = t.name + "/" + path;
		return path;
	}

	private static PointerEventData Event(Vector3 screen)
	{
		return new PointerEventData(EventSystem.current) { position = screen };
	}

	private static void Click(GameObject target)
	{
		// Down, up and click are sent at the current mouse position, each to the nearest handler
		// up the target's hierarchy. No frame passes between them, and the simulated mouse state
		// is not changed.
		PointerEventData data = Event(Input.mousePosition);
		ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
		ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
	}

	/// <summary>Like a finger: pressed on the element, moved to the point in steps (a frame each), lifted there.</summary>
	private static void Drag(GameObject target, Vector3 screen)
	{
		UICameraController ui = GameObject.FindObjectOfType<UICameraController>();
		// The press starts at the target's screen position through the UI camera when a
		// UICameraController exists; otherwise it starts at the current mouse position.
		Vector3 from = ui != null ? ui.cam.WorldToScreenPoint(target.transform.position) : Input.mousePosition;
		EngineHost.SetMousePosition(from);
		EngineHost.SetMouseButton(0, true);
		PointerEventData data = Event(from);
		ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.beginDragHandler);
		EngineHost.Step();
		// The drag moves in four equal steps, for example from (0,0) to (100,40) via (25,10),
		// (50,20), (75,30) and (100,40). Each step moves the simulated mouse, sends a drag event
		// and runs a frame, so both event handlers and code that reads Input see the motion.
		for (int i = 1; i <= 4; i++)
		{
			data.position = Vector3.Lerp(from, screen, i / 4f);
			EngineHost.SetMousePosition(data.position);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dragHandler);
			EngineHost.Step();
		}
		ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.endDragHandler);
		ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
		EngineHost.SetMouseButton(0, false);
	}

	/// <summary>The pointer on the world: down (true), up (false) or held where it is (null).</summary>
	private static void Pointer(Vector3 screen, bool? pressed)
	{
		// Only mouse button 0 is used. With null the button keeps its state, so a move after a
		// press drags.
		EngineHost.SetMousePosition(screen);
		if (pressed.HasValue)
			EngineHost.SetMouseButton(0, pressed.Value);
	}

	private static void Type(GameObject target, string text)
	{
		// No keystrokes are simulated: the text is set at once, then onEndEdit fires once with the
		// whole string.
		InputField field = target.GetComponent<InputField>();
		if (field == null)
			throw new ArgumentException(target.name + " is no InputField");
		field.text = text;
		field.onEndEdit.Invoke(text);
	}

	private static void Set(GameObject target, string value)
	{
		// A Slider wins when both components exist. A toggle turns on only for exactly "on",
		// "true" or "1"; any other value, including "ON", turns it off.
		Slider slider = target.GetComponent<Slider>();
		Toggle toggle = target.GetComponent<Toggle>();
		if (slider != null)
			slider.value = Number(value);
		else if (toggle != null)
			toggle.isOn = value == "on" || value == "true" || value == "1";
		else
			throw new ArgumentException(target.name + " is no Slider or Toggle");
	}

	private static void Key(string name)
	{
		// Key names are matched case-insensitively, so "space" and "Space" both work. An unknown
		// name throws ArgumentException, which Execute reports. The key is down for one frame and
		// up for the next, so the game sees both edges.
		KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		EngineHost.SetKey(key, true);
		EngineHost.Step();
		EngineHost.SetKey(key, false);
		EngineHost.Step();
	}

	private void Show(GameObject root)
	{
		Camera camera = Camera.main;
		// The header holds the game view and scene name. When a main camera exists it adds the
		// camera's position and rotation, plus its size or field of view with at most two
		// decimals.
		output.WriteLine("view: " + GameViewBehaviour.currentGameView + "  scene: " + Application.loadedLevelName + (camera == null ? "" : "  camera: position "
			+ camera.transform.position + " rotation " + camera.transform.eulerAngles
			+ (camera.orthographic ? " size " + camera.orthographicSize.ToString("0.##", CultureInfo.InvariantCulture) : " fov " + camera.fieldOfView.ToString("0.##", CultureInfo.InvariantCulture))));
		var roots = root != null ? new[] { root.transform } : GameObject.FindObjectsOfType<Transform>()
			.Where(t => t.parent == null && t.gameObject.activeInHierarchy).ToArray();
		foreach (Transform t in roots)
			Show(t, 0);
	}

	private void Show(Transform t, int depth)
	{
		// An object that is inactive itself is left out together with its whole subtree.
		if (!t.gameObject.activeSelf)
			return;
		// Two spaces per depth. Then come any text in quotes, [disabled] for a non-interactable
		// button, the toggle state, the slider value, the input text in brackets, and true bool
		// animator parameters in braces, as in `  Retry "Try again" [disabled]`.
		StringBuilder line = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
		Text text = t.GetComponent<Text>();
		if (text != null)
			line.Append(" \"").Append(text.text).Append('"');
		Button button = t.GetComponent<Button>();
		if (button != null && !button.interactable)
			line.Append(" [disabled]");
		Toggle toggle = t.GetComponent<Toggle>();
		if (toggle != null)
			line.Append(toggle.isOn ? " [on]" : " [off]");
		Slider slider = t.GetComponent<Slider>();
		if (slider != null)
			line.Append(" = ").Append(slider.value.ToString(CultureInfo.InvariantCulture));
		InputField field = t.GetComponent<InputField>();
		if (field != null)
			line.Append(" [").Append(field.text).Append(']');
		Animator animator = t.GetComponent<Animator>();
		if (animator != null)
		{
			string[] flags = animator.parameters.Where(p => p.type == AnimatorControllerParameterType.Bool && animator.GetBool(p.name)).Select(p => p.name).ToArray();
			if (flags.Length > 0)
				line.Append(" {").Append(string.Join(", ", flags)).Append('}');
		}
		output.WriteLine(line);
		foreach (Transform child in t)
			Show(child, depth + 1);
	}
}
