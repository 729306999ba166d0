/*
 * Base class for game view scripts that keeps static registries of live instances keyed by every
 * interface their type implements: Awake adds the instance and its game object, OnDestroy removes
 * them, and the broadcast helpers call each registered instance of an interface. View requests,
 * dialog windows and world sounds all travel through these broadcasts to whichever handlers are
 * registered. It also shares static references to the view controller and UI helpers, and offers
 * localization, time formatting, world-to-UI anchoring and label colouring.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class GameViewBehaviour : MonoBehaviour
{
	/// <summary>
	/// Created on the first Awake; the lookup helpers read it without a null check, so they need at
	/// least one instance to have woken.
	/// </summary>
	private static Dictionary<Type, List<GameObject>> eventHandlerGameObjects;
	
    /// <summary>
    /// Keys are added together with those of eventHandlerGameObjects, so a key found there is
    /// always present here.
    /// </summary>
    private static Dictionary<Type, IList> eventHandlerInterfaces = new Dictionary<Type, IList>();
    
	protected static GameViewController gameViewController;
	protected static GameViewData gameViewData;
	protected static LanguageController languageController;
	protected static UICameraController uiCamera;
	
    protected Animator animator;
    
    private static int dialogWindowRunningIndex = 0;

    public static GameViewController.GameView currentGameView = GameViewController.GameView.None;

	private Type[] interfaces;
	
	protected virtual void Awake()
	{
		Type type = GetType();
		
		// GetInterfaces includes inherited interfaces, so an instance is registered under every
		// interface its type implements.
		interfaces = type.GetInterfaces();
		
		if(eventHandlerGameObjects == null)
			eventHandlerGameObjects = new Dictionary<Type, List<GameObject>>();

		foreach(Type interfaceType in interfaces)
		{
			if(!eventHandlerGameObjects.ContainsKey(interfaceType))
			{
				eventHandlerGameObjects.Add(interfaceType, new List<GameObject>());
				eventHandlerInterfaces.Add(interfaceType, new ArrayList());
			}
			
			// Contains checks keep two components on one game object, or a repeated Awake, from
			// adding duplicate entries.
			if(!eventHandlerGameObjects[interfaceType].Contains(gameObject))
            	eventHandlerGameObjects[interfaceType].Add(gameObject);
            
			if(!eventHandlerInterfaces[interfaceType].Contains(this))
            	eventHandlerInterfaces[interfaceType].Add(this);
		}

        animator = GetComponent<Animator>();
	}
    void OnEnable()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
    }
	protected virtual void OnDestroy()
	{
		// Null when Awake never ran, so there is nothing to unregister; clearing it below makes a
		// second call a no-op.
		if(interfaces == null)
			return;

		foreach(Type interfaceType in interfaces)
		{
			eventHandlerGameObjects[interfaceType].Remove(gameObject);
			eventHandlerInterfaces[interfaceType].Remove(this);
		}
		
		interfaces = null;
	}

    public bool RequestGameView(GameViewController.GameView newGameView, GameViewController.GameViewChangeSource source = GameViewController.GameViewChangeSource.UI)
	{
        // With no controller yet, the request is stored for GameViewController.Start to replay and
        // false is returned.
        if (gameViewController == null)
        {
            GameViewController.loadThisWhenYouCan = newGameView;
            return false;
        }
		return gameViewController.RequestView(newGameView, source);
	}
    public void RequestGameViewByName(string newGameView)
    {
        // Parsing ignores case; an unknown name makes Enum.Parse throw.
        gameViewController.RequestGameView((GameViewController.GameView)Enum.Parse(typeof(GameViewController.GameView), newGameView, true), GameViewController.GameViewChangeSource.UI);
    }
	
	public static IList GetAllInterfaces(Type type)
	{
		// A copy is returned, so handlers may register or unregister during a broadcast without
		// disturbing its loop.
		ArrayList handlers = new ArrayList();
		if(eventHandlerGameObjects.ContainsKey(type))
		{
			handlers.AddRange(eventHandlerInterfaces[type]);
		}

			return handlers;
	}

	public static List<GameObject> GetAllGameObjectsWithInterface(Type type)
	{
		List<GameObject> gameObjects = new List<GameObject>();
		if(eventHandlerGameObjects.ContainsKey(type))
		{
			gameObjects.AddRange(eventHandlerGameObjects[type]);
		}
		
		return gameObjects;
	}
    public static List<GameObject> GetAllGameObjectsWithInterface<T>()
    {
        return GetAllGameObjectsWithInterface(typeof(T));
    }
    public static void BroadcastToAllGameObjectsWithInterface<T>(Action<T, bool> functor) where T : IEventSystemHandler
    {
        IList interfaces = GetAllInterfaces(typeof(T));
        for (int i = 0; i < interfaces.Count; i++) {
            T handler = (T)interfaces[i];
            // The second argument is always true.
            functor(handler, true);
        }
    }
    public static void BroadcastToHierarchy<T>(GameObject root, ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler
    {
        // Runs on the root first, then depth-first through the children.
        ExecuteEvents.Execute<T>(root, null, functor);
        foreach (Transform child in root.transform) {
            BroadcastToHierarchy<T>(child.gameObject, functor);
        }
    }

    public class DialogButton
    {
        public String label;

        public delegate void OnButtonPressed();
        public OnButtonPressed onButtonPressed;
        public bool defaultAnswer;

        public DialogButton(string label, OnButtonPressed onButtonPressed, bool defaultAnswer)
        {
            this.label = label;
            this.onButtonPressed = onButtonPressed;
            this.defaultAnswer = defaultAnswer;
        }
       
    }

    public static int ShowDialogWindow(string text, List<DialogButton> buttons, bool cancellable = true, Action<String> callback = null)
    {
        // Incremented before use, so the first window gets ID 1; callers pass the returned ID to
        // HideDialogWindow.
        dialogWindowRunningIndex++;

        BroadcastToAllGameObjectsWithInterface<IDialogWindowHandler>((x, y) => x.OnDialogWindowShown(dialogWindowRunningIndex, text, buttons, cancellable, callback));


        return dialogWindowRunningIndex;
    }

    public static void HideDialogWindow(int windowID)
    {
        BroadcastToAllGameObjectsWithInterface<IDialogWindowHandler>((x, y) => x.OnDialogWindowHidden(windowID));
    }

    public static String GetLocalizedText(string fieldKey)
    {
        if (languageController == null)
        {
            Debug.LogWarning("No language controller!");
            // Without a language controller the key itself is returned as the text.
            return fieldKey;
        }
        return languageController.GetText(fieldKey);
    }

    public static void AnchorUIElementToWorldSpace(Transform uiTransform, Transform worldTransform, float rangeMinimum = 0, float rangeMaximum = float.PositiveInfinity, float scaleMinimum = 1, float scaleMaximum = 1)
    {
        // Converts the world position to the main camera's viewport and back out through the UI
        // camera, so the element sits over the object on screen.
        Vector3 screenPos = uiCamera.cam.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(worldTransform.position));


       	screenPos.z = 0;
        uiTransform.position = screenPos;
        uiTransform.localPosition = new Vector3(uiTransform.localPosition.x, uiTransform.localPosition.y, 0);


        // Orthographic cameras use four times their size as the distance measure; perspective ones
        // use the camera's absolute z.
        float dist = Camera.main.orthographic ? Camera.main.orthographicSize * 4 : Mathf.Abs(Camera.main.transform.position.z);

        // Example: range 10 to 30 and scales 0.5 (min) to 1 (max) at distance 20 give InverseLerp
        // 0.5 and scale 0.75; with the default infinite maximum the scale stays at scaleMaximum.
        uiTransform.localScale = Vector3.one * Mathf.Lerp(scaleMaximum, scaleMinimum, Mathf.InverseLerp(rangeMinimum, rangeMaximum, dist));

    }


    public static String FormatTime(int seconds, bool addAgo = false)
    {
        string timeString = String.Empty;

		// Thresholds are strict, so exactly 3600 s prints 60m; days drop minutes: 90061 s gives 1d
		// 1h, and 3630 s gives 1h after the trailing space is trimmed.
		if(seconds > 24 * 60 * 60) //Day
		{
			timeString = timeString+(seconds/(24*60*60))+"d "+((seconds%(24*60*60))/(60*60))+"h";
		}
		else if( seconds > 60 * 60) //Hour
		{
			timeString = timeString+(seconds/(60*60))+"h "+((seconds%(60*60))/(60) > 0 ? ""+((seconds%(60*60))/(60))+"m" : "");
		}
		else if( seconds > 60 ) //Minute
		{
            timeString = timeString + (seconds / (60)) + "m " + ((seconds % 60) > 0 ? "" + (seconds % 60) + "s" : "");
        }
		else //Second
		{
			timeString = ""+(seconds)+"s";
		}
		timeString = timeString.TrimEnd(' ');

        if (addAgo)
        {
            // Under 10 seconds the formatted time is replaced by the localized just-now text.
            if (seconds < 10)
            {
                return GetLocalizedText("time.just_now");
            }
            else
            {
                return timeString + " " + GetLocalizedText("time.ago");
            }
        }
        return timeString;
    }


    protected void DelayThenDo(float seconds, Action action)
    {
        // Runs as this behaviour's coroutine, so the action is dropped if the object is destroyed
        // or deactivated first.
        StartCoroutine(HaltThenDo(seconds, action));
    }

    private IEnumerator HaltThenDo(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
    
    public static void DyeToGold(Text label)
    {
        label.color = new Color32(247, 194, 72, 255);
        // The outline colour changes only when the label has an Outline component.
        Outline labelOutline = label.gameObject.GetComponent<Outline>();
        if (labelOutline != null)
        {
            labelOutline.effectColor = new Color32(109, 8, 1, 255);
        }
    }
    public static void DyeToMana(Text label)
    {
        label.color = new Color32(34, 145, 255, 255);
        Outline labelOutline = label.gameObject.GetComponent<Outline>();
        if (labelOutline != null)
        {
            labelOutline.effectColor = new Color32(5, 17, 54, 255);
        }
    }
    public static void DyeToCrystal(Text label)
    {
        label.color = new Color32(243, 63, 160, 255);
        Outline labelOutline = label.gameObject.GetComponent<Outline>();
        if (labelOutline != null)
        {
            labelOutline.effectColor = new Color32(5, 17, 54, 255);
        }
    }

    public static void PlayWorldSoundEvent(string key, Vector3 position, float volume = 1)
    {
        BroadcastToAllGameObjectsWithInterface<IPlaySoundHandler>((x, y) => x.OnPlayWorldSoundEvent(key, position, volume));
    }
}
