using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using Ionic.Zip;
using MiniJSON;

public class WarriorController : WalkingSoldierController
{
    // Use this for initialization
    protected void Start()
    {
        base.Start();
        // Warriors hit at the configured attack range.
        range = attackRange;
    }
}
