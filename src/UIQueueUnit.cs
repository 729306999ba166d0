/*
 * Shows one queued troop entry with its localized name, count and picture. DeQueue reports the
 * entry's ammo type to the callback given in SetUnit.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class UIQueueUnit : GameViewBehaviour {
	AerialLauncher.AmmoType ammoType;

	public Text unitName;
	public Text countLabel;
	public Image troopPicture;

	public List<TroopPicture> pictures;

	Action<AerialLauncher.AmmoType> dequeueCallback;

	[Serializable]
	public class TroopPicture
	{
		public AerialLauncher.AmmoType ammoType;
		public Sprite sprite;
	}

	public void SetUnit(AerialLauncher.AmmoType ammoType, int count, Action<AerialLauncher.AmmoType> dequeueCallback)
	{
		this.ammoType = ammoType;

		// The localization key uses the lowercased ammo type enum name.
		unitName.text = GetLocalizedText("unit." + ammoType.ToString().ToLower() + ".name");
		countLabel.text = string.Empty + count;
		this.dequeueCallback = dequeueCallback;

		// If several entries share a type, the last one wins; with no match, the previous sprite
		// stays.
		foreach(var picture in this.pictures)
		{
			if(picture.ammoType == ammoType)
			{
				troopPicture.sprite = picture.sprite;
			}
		}
	}

	public void DeQueue()
	{
		// Housed troops and the inspect window's queue are shown without a callback.
		if (dequeueCallback != null)
			dequeueCallback(ammoType);
	}
}
