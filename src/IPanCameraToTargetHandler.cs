/*
 * Camera moves: pan to a target with an offset, move to a world point, zoom by an amount or to
 * view the entire castle, and reset pan or zoom.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public interface IPanCameraToTargetHandler : IEventSystemHandler
{
	void OnPanCameraToTarget(Transform target, Vector3 offset, bool tapAnywhereToCancel = false, Action notifyWhenPanResets = null, bool tightenFieldOfView = true);
	void OnResetCameraPan();
	void OnResetCameraZoom();
	void OnMoveCameraToTarget(Vector3 worldPosition);
	void OnZoomCameraBy(float zoom);
	void OnZoomToViewEntireCastle(bool instant = false);
}
