/*
 * Serializable country record whose Difficulty method turns the free-text difficulty into an AI
 * difficulty level.
 */
using System;

[Serializable]
public class Country
{
	public int id;

	public string countryCode;

	public string difficulty;

	public string regionId;

	public int rivalId;

	public Globals.AIDifficulty Difficulty()
	{
		// Lower-casing lets "WorldClass" match "worldclass"; any unrecognised text falls back to
		// Beginner.
		switch (this.difficulty.ToLower())
		{
		case "beginner":
			return Globals.AIDifficulty.Beginner;
		case "amateur":
			return Globals.AIDifficulty.Amateur;
		case "advanced":
			return Globals.AIDifficulty.Advanced;
		case "professional":
			return Globals.AIDifficulty.Professional;
		case "worldclass":
			return Globals.AIDifficulty.WorldClass;
		default:
			return Globals.AIDifficulty.Beginner;
		}
	}
}
