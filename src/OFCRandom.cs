/*
 * Derives repeatable random streams from one base seed: tier 2 is seeded from tier 1, and tier 3
 * from tier 2. Each getter returns a new generator seeded by the tier's next draw, so the results
 * depend on call order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OFCRandom
{
	public int BaseSeed;

	private readonly int _baseTileSeed;

	private System.Random tier1Randomizer;

	private System.Random tier2Randomizer;

	private System.Random tier3Randomizer;

	public OFCRandom(int baseSeed)
	{
		BaseSeed = baseSeed;
		tier1Randomizer = new System.Random(baseSeed);
		tier2Randomizer = new System.Random(tier1Randomizer.Next());
		tier3Randomizer = new System.Random(tier2Randomizer.Next());
		// Drawn after tier 2's seed, so it is tier 1's second value, in 1 to 9999998.
		_baseTileSeed = tier1Randomizer.Next(1, 9999999);
	}

	public System.Random GetTier2Randomizer()
	{
		return new System.Random(tier2Randomizer.Next());
	}

	public System.Random GetTier3Randomizer()
	{
		return new System.Random(tier3Randomizer.Next());
	}

	public int GetTileSeed(int gridX, int gridY)
	{
		if (gridY < 0)
		{
			gridY = 1000 - Mathf.Abs(gridY);
		}
		// With a base tile seed of 1234567, tile (3, -5) maps y to 995 and concatenates to
		// "39951234567", and only the first seven digits "3995123" are kept.
		string text = string.Concat(gridX.ToString(), Mathf.Abs(gridY), _baseTileSeed);
		if (text.Length > 8)
			text = text.Remove(7, text.Length - 7);
		return int.Parse(text);
	}	
	
	public static float RandomFloatRange(float min, float max, System.Random rand)
	{
		float amount = (float)rand.NextDouble();
		return Mathf.Lerp(min, max, amount);
	}
}
