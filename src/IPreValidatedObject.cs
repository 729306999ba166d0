/*
 * An object that reports whether it is valid and gives its GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface IPreValidatedObject : IEventSystemHandler
{
	bool IsValid();
	GameObject GetGameObject();
}
