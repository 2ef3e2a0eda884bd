/*
 * Builds and serves the fixed catalog of ball choices. Init must run before any other method,
 * because every lookup reads the list it creates. Callers fetch the whole list, look up a ball by
 * its Id, or draw a random unlocked ball. Each entry's lock state comes from
 * OptionBase.IsUnlocked, which checks its StoreId against the game settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BallService
{
	/// <summary>
	/// Stays null until Init runs; the entries are in display order, not Id order, so lookups must
	/// go by Id and never by index.
	/// </summary>
	private List<BallOption> _balls;

	/// <summary>
	/// Each call replaces the list with a new set of objects. The "Random" entry sets
	/// PreviewImagePath directly and has no TextureKey, so its TexturePath stays null. The Classic,
	/// Spiner and Beach Ball entries have no StoreId, so IsUnlocked always reports them as
	/// unlocked.
	/// </summary>
	public void Init()
	{
		this._balls = new List<BallOption>
		{
			new BallOption
			{
				Id = 0,
				Name = "Random",
				PreviewImagePath = "question-mark"
			},
			new BallOption
			{
				Id = 1,
				Name = "Classic",
				TextureKey = "Classic"
			},
			new BallOption
			{
				Id = 17,
				Name = "Spiner",
				TextureKey = ProductGlobals.Balls.Keys.Spiner
			},
			new BallOption
			{
				Id = 19,
				Name = "Beach Ball",
				TextureKey = ProductGlobals.Balls.Keys.Beachball
			},
			new BallOption
			{
				Id = 2,
				Name = "360",
				TextureKey = ProductGlobals.Balls.Keys.B360,
				StoreId = ProductGlobals.Balls.Ids.B360
			},
			new BallOption
			{
				Id = 3,
				Name = "Africa",
				TextureKey = ProductGlobals.Balls.Keys.Africa,
				StoreId = ProductGlobals.Balls.Ids.Africa
			},
			new BallOption
			{
				Id = 4,
				Name = "Fever",
				TextureKey = ProductGlobals.Balls.Keys.Fever,
				StoreId = ProductGlobals.Balls.Ids.Fever
			},
			new BallOption
			{
				Id = 5,
				Name = "Labyrinth",
				TextureKey = ProductGlobals.Balls.Keys.Labyrinth,
				StoreId = ProductGlobals.Balls.Ids.Labyrinth
			},
			new BallOption
			{
				Id = 6,
				Name = "Modern",
				TextureKey = ProductGlobals.Balls.Keys.Modern,
				StoreId = ProductGlobals.Balls.Ids.Modern
			},
			new BallOption
			{
				Id = 7,
				Name = "Oasis",
				TextureKey = ProductGlobals.Balls.Keys.Oasis,
				StoreId = ProductGlobals.Balls.Ids.Oasis
			},
			new BallOption
			{
				Id = 8,
				Name = "Polka",
				TextureKey = ProductGlobals.Balls.Keys.Polka,
				StoreId = ProductGlobals.Balls.Ids.Polka
			},
			new BallOption
			{
				Id = 9,
				Name = "Rossoneri",
				TextureKey = ProductGlobals.Balls.Keys.Rossoneri,
				StoreId = ProductGlobals.Balls.Ids.Rossoneri
			},
			new BallOption
			{
				Id = 10,
				Name = "Sea",
				TextureKey = ProductGlobals.Balls.Keys.Sea,
				StoreId = ProductGlobals.Balls.Ids.Sea
			},
			new BallOption
			{
				Id = 11,
				Name = "Steel",
				TextureKey = ProductGlobals.Balls.Keys.Steel,
				StoreId = ProductGlobals.Balls.Ids.Steel
			},
			new BallOption
			{
				Id = 12,
				Name = "Team Play",
				TextureKey = ProductGlobals.Balls.Keys.TeamPlay,
				StoreId = ProductGlobals.Balls.Ids.TeamPlay
			},
			new BallOption
			{
				Id = 13,
				Name = "Team Spirit",
				TextureKey = ProductGlobals.Balls.Keys.TeamSpirit,
				StoreId = ProductGlobals.Balls.Ids.TeamSpirit
			},
			new BallOption
			{
				Id = 14,
				Name = "Unity",
				TextureKey = ProductGlobals.Balls.Keys.Unity,
				StoreId = ProductGlobals.Balls.Ids.Unity
			},
			new BallOption
			{
				Id = 15,
				Name = "Waltz",
				TextureKey = ProductGlobals.Balls.Keys.Waltz,
				StoreId = ProductGlobals.Balls.Ids.Waltz
			},
			new BallOption
			{
				Id = 16,
				Name = "Comet",
				TextureKey = ProductGlobals.Balls.Keys.Comet,
				StoreId = ProductGlobals.Balls.Ids.Comet
			},
			new BallOption
			{
				Id = 18,
				Name = "Island",
				TextureKey = ProductGlobals.Balls.Keys.Island,
				StoreId = ProductGlobals.Balls.Ids.Island
			},
			new BallOption
			{
				Id = 20,
				Name = "Basketball",
				TextureKey = ProductGlobals.Balls.Keys.Basketball,
				StoreId = ProductGlobals.Balls.Ids.Basketball
			},
			new BallOption
			{
				Id = 21,
				Name = "Queball",
				TextureKey = ProductGlobals.Balls.Keys.Queball,
				StoreId = ProductGlobals.Balls.Ids.Queball
			},
			new BallOption
			{
				Id = 22,
				Name = "Softball",
				TextureKey = ProductGlobals.Balls.Keys.Softball,
				StoreId = ProductGlobals.Balls.Ids.Softball
			},
			new BallOption
			{
				Id = 23,
				Name = "Tennis Ball",
				TextureKey = ProductGlobals.Balls.Keys.Tennisball,
				StoreId = ProductGlobals.Balls.Ids.Tennisball
			}
		};
	}

	/// <summary>
	/// Returns the service's own list, not a copy, so any change a caller makes to it also changes
	/// the catalog.
	/// </summary>
	public List<BallOption> AllBalls()
	{
		return this._balls;
	}

	public BallOption GetBallWithId(int id)
	{
		// List.Find returns null when no ball has this Id, for example Id 24.
		return this._balls.Find((BallOption b) => b.Id == id);
	}

	/// <summary>
	/// The unlocked set always holds at least Classic, Spiner and Beach Ball, because they have no
	/// StoreId, so the draw never indexes an empty list once Init has run.
	/// </summary>
	public BallOption GetRandomUnlockedBall()
	{
		// The "Random" entry is left out by its Name, so a random pick can never resolve to the
		// placeholder itself.
		List<BallOption> unlocked = this._balls.FindAll((BallOption b) => b.IsUnlocked() && b.Name != "Random");
		// The integer Random.Range excludes its upper bound, so with three unlocked balls it
		// yields 0, 1 or 2.
		return unlocked[UnityEngine.Random.Range(0, unlocked.Count)];
	}
}
