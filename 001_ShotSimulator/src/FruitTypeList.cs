/*
 * Returns a fruit prefab along with its post-split material, splash object and stain sprite for a
 * requested FruitType. Normal fruit are drawn at random from parallel lists that share one index.
 * The bomb and special fruit come from dedicated fields, with null for any asset they lack. Unique
 * mode draws indices without repeats from a pool, and ResetUniqueNormalIndex must fill that pool
 * before unique draws begin.
 */
using System.Collections.Generic;
using UnityEngine;

public class FruitTypeList : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> NormalList;
	[SerializeField]
	private List<Material> FruitPostSplitMats;
	[SerializeField]
	private List<GameObject> Splashes;
	[SerializeField]
	private GameObject BombSplash;
	[SerializeField]
	private GameObject FrozenBananaSplash;
	[SerializeField]
	private GameObject ComboPomegranateSplash;
	[SerializeField]
	private GameObject RainbowAppleSplash;
	[SerializeField]
	private List<Sprite> StainList;
	[SerializeField]
	private Sprite FrozenBananaStain;
	[SerializeField]
	private Sprite ComboPomegranateStain;
	[SerializeField]
	private Sprite RainbowAppleStain;
	[SerializeField]
	private GameObject Bomb;
	[SerializeField]
	private GameObject FrozenBanana;
	[SerializeField]
	private GameObject ComboPomegranate;
	[SerializeField]
	private GameObject RainbowApple;

	/// <summary>
	/// Indices into NormalList not yet handed out in unique mode; empty until
	/// ResetUniqueNormalIndex runs.
	/// </summary>
	private List<int> UniqueNormalIndex = new List<int>();

	public GameObject GetFruit(FruitType ty, bool bUnique, out Material postSplit_mat, out GameObject splash, out Sprite stain)
	{
		switch (ty)
		{
			case FruitType.Normal:
				if (bUnique)
				{
					// The integer Random.Range excludes its maximum, so with pool {0,2,3} index is
					// 0–2; the chosen value is removed and cannot repeat until reset.
					int index = Random.Range(0, UniqueNormalIndex.Count);
					int value = UniqueNormalIndex[index];
					UniqueNormalIndex.RemoveAt(index);
					// One value indexes all four lists, so entry n in each must describe the same
					// fruit.
					postSplit_mat = FruitPostSplitMats[value];
					splash = Splashes[value];
					stain = StainList[value];
					return NormalList[value];
				}
				else
				{
					int index = Random.Range(0, NormalList.Count);
					postSplit_mat = FruitPostSplitMats[index];
					splash = Splashes[index];
					stain = StainList[index];
					return NormalList[index];
				}
			case FruitType.Bomb:
				// The bomb gets only a splash: no post-split material or stain.
				postSplit_mat = null;
				splash = BombSplash;
				stain = null;
				return Bomb;
			case FruitType.FrozenBanana:
				postSplit_mat = null;
				splash = FrozenBananaSplash;
				stain = FrozenBananaStain;
				return FrozenBanana;
			case FruitType.ComboPomegranate:
				postSplit_mat = null;
				splash = ComboPomegranateSplash;
				stain = ComboPomegranateStain;
				return ComboPomegranate;
			case FruitType.RainbowApple:
				postSplit_mat = null;
				splash = RainbowAppleSplash;
				stain = RainbowAppleStain;
				return RainbowApple;
			default:
				postSplit_mat = null;
				splash = null;
				stain = null;
				return null;
		}
	}

	public void ResetUniqueNormalIndex()
	{
		UniqueNormalIndex.Clear();
		// Refills with 0 through Count-1, making each normal fruit available exactly once.
		for (int i = 0; i < NormalList.Count; i++)
		{
			UniqueNormalIndex.Add(i);
		}
	}
}
