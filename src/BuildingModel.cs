/*
 * Serializable record of one placed building: its grid position, level, build and upgrade state
 * with their start timestamps, and the ids it links to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildingModel
{
	public string id;
	public int level = 1;
	public float posY;
	public float posX;
	public List<string> points = new List<string>();
	public BuildingPiece.BuildingType buildingType;
	public bool isBuilt;
	public bool isUpgrading;
	public double buildingStartedTimestamp;
	public double upgradeStartedTimestamp;
	/// <summary>
	/// Joints from this building to other bodies, each naming the other body by connectedBodyId
	/// with both anchor points.
	/// </summary>
	public List<UnbreakableJointModel> unbreakableJoints = new List<UnbreakableJointModel>();
	
	public class UnbreakableJointModel
	{
		public string connectedBodyId;
		public float jointConnectedAnchorX;
		public float jointConnectedAnchorY;
		public float jointAnchorY;
		public float jointAnchorX;
	}
}
