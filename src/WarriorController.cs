/*
 * Walking soldier whose reach is its configured attack range, read after the base Start loads its
 * stats.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using Ionic.Zip;

public class WarriorController : WalkingSoldierController
{
    // Use this for initialization
    protected void Start()
    {
        base.Start();
        range = attackRange;
    }
}
