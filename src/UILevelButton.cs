/*
 * Drives one PvE level marker on the map. UpdateStars runs on Awake and again when a level is
 * completed. It shows earned stars, the completed or not-completed objects and the loot icon for
 * the level's icon type. For playable levels, Update grows the "playable" objects in when the main
 * camera is within 6 units and shrinks them away beyond that. A click broadcasts the level's id to
 * IPVELevelSelected handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using GameViewData = GameViewBehaviour.GameViewData;

public class UILevelButton : GameViewBehaviour, IPVELevelCompleted {

	public TextMesh levelNumber;
	public List<GameObject> stars;
	public List<GameObject> playable;
	public List<GameObject> notCompleted;
	public List<GameObject> completed;

	public GameObject lootGold;
	public GameObject lootMana;
	public GameObject lootGems;

	public enum LevelIconType { Gold, Mana, Crystal }

	private bool isPlayable;

	public int levelIndex;

	public void OnClick()
	{
		BroadcastToAllGameObjectsWithInterface<IPVELevelSelected>((x, y) => 
		                                                          {
			x.SelectPVETarget(PVEProgressionHelper.GetLevelIdFor(levelIndex));}
		                                                        );
	}

	private float playableTargetScale = 1.0f;

	protected override void Awake()
	{
		base.Awake();
		UpdateStars();
	}

	protected void Start()
	{
		// Shown one-based, so index 0 reads "1".
		levelNumber.text = string.Empty + (levelIndex + 1);
	}

	void Update () 
	{
		if(!isPlayable)
			return;

		var distance = Vector3.Distance(Camera.main.transform.position, transform.position);

		// Only playable[0] is checked as the state for the whole group, so the list must not be
		// empty; at exactly 6.0 neither branch runs.
		if(distance < 6.0f && !playable[0].activeSelf)
		{
			for(int i = 0; i < playable.Count; i++)
			{
				playable[i].SetActive(true);
				// Objects start at zero scale so the block below can grow them.
				playable[i].transform.localScale = Vector3.zero;
				playableTargetScale = 1.0f;
			}
		}
		else if(distance > 6.0f && playable[0].activeSelf)
		{
			for(int i = 0; i < playable.Count; i++)
			{
				// Objects stay active while shrinking and are deactivated once their scale reaches
				// zero.
				playableTargetScale = 0.0f;
			}
		}

		if(playable[0].activeSelf)
		{
			if(playable[0].transform.localScale.x != playableTargetScale)
			{
				for(int i = 0; i < playable.Count; i++)
				{
					// Scale changes by 5 per second, so a full grow or shrink between 0 and 1
					// takes 0.2 seconds.
					playable[i].transform.localScale = Vector3.one * Mathf.MoveTowards(playable[i].transform.localScale.x, playableTargetScale, Time.deltaTime * 5);
					if(playable[i].transform.localScale.x <= 0.0f) playable[i].SetActive(false);
				}
			}
		}
	}

	private void UpdateStars()
	{
		var pveConfig = PVEProgressionHelper.GetLevelInfoFor(levelIndex);
		var starCount = PVEProgressionHelper.GetStarsForLevel(levelIndex);

		for(int i = 0; i < stars.Count; i++)
		{
			// A level with 2 stars shows stars 0 and 1 and hides the rest.
			stars[i].SetActive(starCount > i);
		}

		isPlayable = PVEProgressionHelper.IsPlayable(levelIndex);

		for(int i = 0; i < playable.Count; i++)
		{
			playable[i].SetActive(isPlayable);
		}

		for(int i = 0; i < notCompleted.Count; i++)
		{
			// Three stars count as completed; loot icons below also show only while under three
			// stars.
			notCompleted[i].SetActive(starCount < 3);
		}

		for(int i = 0; i < completed.Count; i++)
		{
			completed[i].SetActive(starCount >= 3);
		}

		lootGold.SetActive(pveConfig.iconType == LevelIconType.Gold && starCount < 3);
		lootMana.SetActive(pveConfig.iconType == LevelIconType.Mana && starCount < 3);
		lootGems.SetActive(pveConfig.iconType == LevelIconType.Crystal && starCount < 3);
	}

	public void PVELevelCompleted()
	{
		UpdateStars();
	}
}
