/*
 * Serializable record tying a building id to a resource type and gather timestamp.
 */
using System;
using UnityEngine;

[Serializable]
public class GeneratorModel
{
	public string buildingId;
	public ResourceManager.ResourceType resourceType;
	public double gatherTimestamp;
}
