/*
 * Builds a fixed catalogue of pitch options in Init and answers lookups on it. Each entry's Name
 * is a localization key prefixed with "Pitches.", and its TextureKey sets its resource paths.
 * Store pitches also carry a StoreId. Init must run before any lookup, because _pitches stays null
 * until then.
 */
using System;
using System.Collections.Generic;

public class PitchService
{
    /// <summary>
    /// The list keeps insertion order, not Id order: Id 8 sits before Id 4, so a position in
    /// AllPitches is not an Id.
    /// </summary>
    List<PitchOption> _pitches;

    public PitchService()
    {
    }

    /// <summary>
    /// Assigns _pitches only once the list is complete, so a second call replaces the list instead
    /// of adding duplicates.
    /// </summary>
    public void Init()
    {
        var temp = new List<PitchOption>();

        // The Random entry sets no TextureKey, so it has no texture path, only the question-mark
        // preview.
        temp.Add(new PitchOption
        {
            Id = 0,
            Name = "Random",
            PreviewImagePath = "question-mark"
        });

        // Ids 1 to 3 and 8 carry no StoreId.
        temp.Add(new PitchOption
        {
            Id = 1,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Pitch1,
			TextureKey = ProductGlobals.Pitches.Keys.Pitch1
        });

        temp.Add(new PitchOption
        {
            Id = 2,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Pitch2,
			TextureKey = ProductGlobals.Pitches.Keys.Pitch2
        });

        temp.Add(new PitchOption
        {
            Id = 3,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Pitch3,
			TextureKey = ProductGlobals.Pitches.Keys.Pitch3
        });

		temp.Add(new PitchOption
		{
			Id = 8,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.WornOut,
			TextureKey = ProductGlobals.Pitches.Keys.WornOut
		});

		#region Store Pitches

		// From here on, each entry carries a StoreId taken from ProductGlobals.
		temp.Add(new PitchOption
		{
			Id = 4,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Pitch4,
			TextureKey = ProductGlobals.Pitches.Keys.Pitch4,
			StoreId = ProductGlobals.Pitches.Ids.Pitch4
		});

		temp.Add(new PitchOption
		{
			Id = 5,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Pitch5,
			TextureKey = ProductGlobals.Pitches.Keys.Pitch5,
			StoreId = ProductGlobals.Pitches.Ids.Pitch5
		});

		temp.Add(new PitchOption
		{
			Id = 6,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Pitch6,
			TextureKey = ProductGlobals.Pitches.Keys.Pitch6,
			StoreId = ProductGlobals.Pitches.Ids.Pitch6
		});

		temp.Add(new PitchOption
		{
			Id = 7,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Pitch7,
			TextureKey = ProductGlobals.Pitches.Keys.Pitch7,
			StoreId = ProductGlobals.Pitches.Ids.Pitch7
		});

		temp.Add(new PitchOption
		{
			Id = 9,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Across1,
			TextureKey = ProductGlobals.Pitches.Keys.Across1,
			StoreId = ProductGlobals.Pitches.Ids.Across1
		});

		temp.Add(new PitchOption
		{
			Id = 10,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Across2,
			TextureKey = ProductGlobals.Pitches.Keys.Across2,
			StoreId = ProductGlobals.Pitches.Ids.Across2
		});

		temp.Add(new PitchOption
		{
			Id = 11,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Across3,
			TextureKey = ProductGlobals.Pitches.Keys.Across3,
			StoreId = ProductGlobals.Pitches.Ids.Across3
		});

		temp.Add(new PitchOption
		{
			Id = 12,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Across4,
			TextureKey = ProductGlobals.Pitches.Keys.Across4,
			StoreId = ProductGlobals.Pitches.Ids.Across4
		});

		temp.Add(new PitchOption
		{
			Id = 13,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Parallel1,
			TextureKey = ProductGlobals.Pitches.Keys.Parallel1,
			StoreId = ProductGlobals.Pitches.Ids.Parallel1
		});

		temp.Add(new PitchOption
		{
			Id = 14,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Parallel2,
			TextureKey = ProductGlobals.Pitches.Keys.Parallel2,
			StoreId = ProductGlobals.Pitches.Ids.Parallel2
		});

		temp.Add(new PitchOption
		{
			Id = 15,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Parallel3,
			TextureKey = ProductGlobals.Pitches.Keys.Parallel3,
			StoreId = ProductGlobals.Pitches.Ids.Parallel3
		});

		temp.Add(new PitchOption
		{
			Id = 16,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Parallel4,
			TextureKey = ProductGlobals.Pitches.Keys.Parallel4,
			StoreId = ProductGlobals.Pitches.Ids.Parallel4
		});

		temp.Add(new PitchOption
		{
			Id = 17,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Asphalt,
			TextureKey = ProductGlobals.Pitches.Keys.Asphalt,
			StoreId = ProductGlobals.Pitches.Ids.Asphalt
		});

		temp.Add(new PitchOption
		{
			Id = 18,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Futsal,
			TextureKey = ProductGlobals.Pitches.Keys.Futsal,
			StoreId = ProductGlobals.Pitches.Ids.Futsal
		});

		temp.Add(new PitchOption
		{
			Id = 19,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Chalk,
			TextureKey = ProductGlobals.Pitches.Keys.Chalk,
			StoreId = ProductGlobals.Pitches.Ids.Chalk
		});

		temp.Add(new PitchOption
		{
			Id = 20,
			Name = "Pitches." + ProductGlobals.Pitches.Keys.Sand,
			TextureKey = ProductGlobals.Pitches.Keys.Sand,
			StoreId = ProductGlobals.Pitches.Ids.Sand
		});

		#endregion //Store Pitches

		_pitches = temp;
    }

    /// <summary>
    /// Returns the internal list itself, so callers see the same instances.
    /// </summary>
    public List<PitchOption> AllPitches()
    {
        return _pitches;
    }

    public PitchOption GetPitchWithId(int id)
    {
        // List.Find returns null when no pitch has this id.
        return _pitches.Find((p) => p.Id == id);
    }

    /// <summary>
    /// Picks among unlocked pitches other than the one named "Random". Random.Range with ints
    /// excludes its upper bound, so with 3 candidates the index is 0, 1 or 2. At least one
    /// candidate must exist.
    /// </summary>
    public PitchOption GetRandomUnlockedPitch()
    {
        var unlocked = _pitches.FindAll(p => p.IsUnlocked() && p.Name != "Random");
        return unlocked[UnityEngine.Random.Range(0, unlocked.Count)];
    }
}
