/*
 * Adds nothing to GUIViewController's scene-switching behaviour.
 */
using UnityEngine;

public class MainGUIView : GUIViewController
{
}
