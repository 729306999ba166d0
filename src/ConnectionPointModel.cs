/*
 * Serializable record of one connection point: its position and foundation flag, three lists of
 * joint records that each name the connected body by id with local and connected anchors, and a
 * list of piece ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ConnectionPointModel
{
	public bool isFoundation;
	public string id;
	public float posX;
	public float posY;
	public List<HingeJointModel> hingeJoints = new List<HingeJointModel>();
	public List<BuildingJointModel> buildingJoints = new List<BuildingJointModel>();
	public List<JointToJointModel> jointToJoints = new List<JointToJointModel>();
	public List<string> pieces = new List<string>();
	
	/// <summary>
	/// The three joint record types have identical fields, so the list a record sits in is what
	/// tells the kinds apart.
	/// </summary>
	[Serializable]
	public class BuildingJointModel
	{
		public string connectedBodyId;
		public float jointConnectedAnchorX;
		public float jointConnectedAnchorY;
		public float jointAnchorY;
		public float jointAnchorX;
	}
	
	[Serializable]
	public class JointToJointModel
	{
		public string connectedBodyId;
		public float jointConnectedAnchorX;
		public float jointConnectedAnchorY;
		public float jointAnchorY;
		public float jointAnchorX;
	}
	
	[Serializable]
	public class HingeJointModel
	{
		public string connectedBodyId;
		public float jointConnectedAnchorX;
		public float jointConnectedAnchorY;
		public float jointAnchorY;
		public float jointAnchorX;
	}
}
