/*
 * Serializable snapshot of currency amounts, free material counts and crystal lottery state.
 */
using System;

[Serializable]
public class ResourcesMaterialModel
{
	public int goldAmount;
	public int manaAmount;
	public int crystalAmount;
	public int woodCount;
	public int stoneCount;
	public int unpickedCrystalsCount;
	public double crystalLastGenerated;
}
