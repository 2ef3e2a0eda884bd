/*
 * Builds an in-memory catalogue of balls and pitches, both single items and four-item packs, once
 * in the constructor, and then answers queries over it. SetupBalls runs before SetupPitches, so
 * the list holds balls, then ball packs, then pitches, then pitch packs, and every query returns
 * its matches in that order. A pack refers to its items only by their id strings, so a pack and
 * its items are separate definitions linked through those ids. Ids come from the ProductGlobals
 * constants and the service does no de-duplication, so lookups by id rely on those constants being
 * distinct.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Purchasing;
using SmartLocalization;

public class ProductService
{
	/// <summary>
	/// Filled only by the constructor through the two setup methods, and no method here removes
	/// entries. Each query builds a new list from it with ToList, except GetDefinitions, which
	/// hands out this list itself.
	/// </summary>
	private List<ProductDefinition> _definitions;

	/// <summary>
	/// Both setup calls only append, so swapping them would put pitches ahead of balls in every
	/// query result.
	/// </summary>
	public ProductService()
	{
		_definitions = new List<ProductDefinition>();

		SetupBalls();
		SetupPitches();
	}

	/// <summary>
	/// Returns the field itself rather than a copy, so a caller that adds or removes entries
	/// changes what every later query on this instance sees.
	/// </summary>
	public List<ProductDefinition> GetDefinitions()
	{
		return _definitions;
	}

	/// <summary>
	/// Keeps a product when either store id is non-empty, and treats null and empty both as
	/// missing. Of the definitions built in this class, only the packs are given appStore and
	/// playStore values explicitly.
	/// </summary>
	public List<ProductDefinition> GetProductsWithStoreDefinitions()
	{
		return _definitions.Where(p => !string.IsNullOrEmpty(p.PlayStore) || !string.IsNullOrEmpty(p.AppStore)).ToList();
	}

	/// <summary>
	/// Uses an exact enum match, so asking for Ball returns single balls only and no BallPack
	/// entries; packs must be asked for by their own category.
	/// </summary>
	public List<ProductDefinition> GetProductsWithCategory(ProductCategory category)
	{
		return _definitions.Where(p => p.Category == category).ToList();
	}

	/// <summary>
	/// Result order follows the catalogue, not the ids argument, and each product appears at most
	/// once however often its id repeats. For ids ["ball-pack1", "balls-comet", "balls-comet"] the
	/// result is Comet and then ball pack 1, because balls are stored before packs. Unknown ids are
	/// skipped silently, and a null list throws once the filter runs against a non-empty catalogue.
	/// </summary>
	public List<ProductDefinition> GetProductsByIdList(List<string> ids)
	{
		return _definitions.Where(p => ids.Contains(p.Id)).ToList();
	}

	/// <summary>
	/// Returns a list rather than a single definition. It is empty when no id matches and has one
	/// entry for any id built here, since those ids are distinct. String equality is ordinal and
	/// case-sensitive, so "Balls-comet" finds nothing.
	/// </summary>
	public List<ProductDefinition> GetProductsById(string id)
	{
		return _definitions.Where(p => id == p.Id).ToList();
	}

	/// <summary>
	/// Creates the twenty single balls first so that the pack definitions below can take their ids
	/// from the item objects instead of repeating the string constants. This keeps each pack's
	/// contents in step with its items' ids.
	/// </summary>
	private void SetupBalls()
	{
		// Single balls get 2000 as the fourth constructor argument and no associated ids or store
		// ids; the packs below get 7000.
		var Balls360 = new ProductDefinition(ProductGlobals.Balls.Ids.B360, ProductCategory.Ball, ProductGlobals.Balls.Keys.B360, 2000);
        var Africa = new ProductDefinition(ProductGlobals.Balls.Ids.Africa, ProductCategory.Ball, ProductGlobals.Balls.Keys.Africa, 2000);
		var Comet = new ProductDefinition(ProductGlobals.Balls.Ids.Comet, ProductCategory.Ball, ProductGlobals.Balls.Keys.Comet, 2000);
		var Fever = new ProductDefinition(ProductGlobals.Balls.Ids.Fever, ProductCategory.Ball, ProductGlobals.Balls.Keys.Fever, 2000);
		var Labyrinth = new ProductDefinition(ProductGlobals.Balls.Ids.Labyrinth, ProductCategory.Ball, ProductGlobals.Balls.Keys.Labyrinth, 2000);
		var Modern = new ProductDefinition(ProductGlobals.Balls.Ids.Modern, ProductCategory.Ball, ProductGlobals.Balls.Keys.Modern, 2000);
		var Oasis = new ProductDefinition(ProductGlobals.Balls.Ids.Oasis, ProductCategory.Ball, ProductGlobals.Balls.Keys.Oasis, 2000);
		var Polka = new ProductDefinition(ProductGlobals.Balls.Ids.Polka, ProductCategory.Ball, ProductGlobals.Balls.Keys.Polka, 2000);
		var Rossoneri = new ProductDefinition(ProductGlobals.Balls.Ids.Rossoneri, ProductCategory.Ball, ProductGlobals.Balls.Keys.Rossoneri, 2000);
		var Sea = new ProductDefinition(ProductGlobals.Balls.Ids.Sea, ProductCategory.Ball, ProductGlobals.Balls.Keys.Sea, 2000);
		var Steel = new ProductDefinition(ProductGlobals.Balls.Ids.Steel, ProductCategory.Ball, ProductGlobals.Balls.Keys.Steel, 2000);
		var TeamPlay = new ProductDefinition(ProductGlobals.Balls.Ids.TeamPlay, ProductCategory.Ball, ProductGlobals.Balls.Keys.TeamPlay, 2000);
		var TeamSpirit = new ProductDefinition(ProductGlobals.Balls.Ids.TeamSpirit, ProductCategory.Ball, ProductGlobals.Balls.Keys.TeamSpirit, 2000);
		var Unity = new ProductDefinition(ProductGlobals.Balls.Ids.Unity, ProductCategory.Ball, ProductGlobals.Balls.Keys.Unity, 2000);
		var Waltz = new ProductDefinition(ProductGlobals.Balls.Ids.Waltz, ProductCategory.Ball, ProductGlobals.Balls.Keys.Waltz, 2000);
		var Island = new ProductDefinition(ProductGlobals.Balls.Ids.Island, ProductCategory.Ball, ProductGlobals.Balls.Keys.Island, 2000);
		var Basketball = new ProductDefinition(ProductGlobals.Balls.Ids.Basketball, ProductCategory.Ball, ProductGlobals.Balls.Keys.Basketball, 2000);
		var Queball = new ProductDefinition(ProductGlobals.Balls.Ids.Queball, ProductCategory.Ball, ProductGlobals.Balls.Keys.Queball, 2000);
		var Softball = new ProductDefinition(ProductGlobals.Balls.Ids.Softball, ProductCategory.Ball, ProductGlobals.Balls.Keys.Softball, 2000);
		var Tennisball = new ProductDefinition(ProductGlobals.Balls.Ids.Tennisball, ProductCategory.Ball, ProductGlobals.Balls.Keys.Tennisball, 2000);

		// Each pack lists four item ids and passes the same string for appStore and playStore.
		// That store string differs from the pack's own Id, with an underscore in place of the
		// hyphen, so store lookups and catalogue lookups use different keys.
		var pack1 = new ProductDefinition(ProductGlobals.Balls.PackIds.Pack1, ProductCategory.BallPack, ProductGlobals.Balls.PackKeys.Pack1, 7000, 
											new List<string> { Africa.Id, Comet.Id, Fever.Id, Labyrinth.Id }, appStore: "ball_pack1", playStore: "ball_pack1");
		var pack2 = new ProductDefinition(ProductGlobals.Balls.PackIds.Pack2, ProductCategory.BallPack, ProductGlobals.Balls.PackKeys.Pack2, 7000, 
											new List<string> { Modern.Id, Oasis.Id, Polka.Id, Rossoneri.Id }, appStore: "ball_pack2", playStore: "ball_pack2");
		var pack3 = new ProductDefinition(ProductGlobals.Balls.PackIds.Pack3, ProductCategory.BallPack, ProductGlobals.Balls.PackKeys.Pack3, 7000,
											new List<string> { Sea.Id, Steel.Id, TeamPlay.Id, TeamSpirit.Id }, appStore: "ball_pack3", playStore: "ball_pack3");
		var pack4 = new ProductDefinition(ProductGlobals.Balls.PackIds.Pack4, ProductCategory.BallPack, ProductGlobals.Balls.PackKeys.Pack4, 7000,
											new List<string> { Balls360.Id, Unity.Id, Waltz.Id, Island.Id }, appStore: "ball_pack4", playStore: "ball_pack4");
		var pack5 = new ProductDefinition(ProductGlobals.Balls.PackIds.Pack5, ProductCategory.BallPack, ProductGlobals.Balls.PackKeys.Pack5, 7000,
			                              new List<string> { Queball.Id, Tennisball.Id, Basketball.Id, Softball.Id }, appStore: "ball_pack5", playStore: "ball_pack5");

		// The order in this list, not the declaration order above, sets the catalogue order, so
		// Queball is added before Basketball although it was declared after it. All twenty single
		// balls created above are added, followed by the five packs.
		_definitions.AddRange(new List<ProductDefinition> { Balls360, Africa, Comet, Fever, Labyrinth, Modern, Oasis, Polka, Rossoneri, Sea, Steel, TeamPlay, TeamSpirit, Unity, Waltz, Island, Queball, Tennisball, Basketball, Softball, pack1, pack2, pack3, pack4, pack5 });
	}

	/// <summary>
	/// Follows the same pattern as SetupBalls: singles at 2000 and four-item packs at 7000, whose
	/// contents are taken from the single definitions' ids. Only the definitions passed to the
	/// AddRange at the end become part of the catalogue; creating a definition here does not
	/// register it.
	/// </summary>
	private void SetupPitches()
	{
		var Pitch1 = new ProductDefinition(ProductGlobals.Pitches.Ids.Pitch1, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Pitch1, 2000);
		var Pitch2 = new ProductDefinition(ProductGlobals.Pitches.Ids.Pitch2, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Pitch2, 2000);
		var Pitch3 = new ProductDefinition(ProductGlobals.Pitches.Ids.Pitch3, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Pitch3, 2000);
		var Pitch4 = new ProductDefinition(ProductGlobals.Pitches.Ids.Pitch4, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Pitch4, 2000);

		var Pitch5 = new ProductDefinition(ProductGlobals.Pitches.Ids.Pitch5, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Pitch5, 2000);
		var Pitch6 = new ProductDefinition(ProductGlobals.Pitches.Ids.Pitch6, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Pitch6, 2000);
		var Pitch7 = new ProductDefinition(ProductGlobals.Pitches.Ids.Pitch7, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Pitch7, 2000);
		var WornOut = new ProductDefinition(ProductGlobals.Pitches.Ids.WornOut, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.WornOut, 2000);
		var Across1 = new ProductDefinition(ProductGlobals.Pitches.Ids.Across1, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Across1, 2000);
		var Across2 = new ProductDefinition(ProductGlobals.Pitches.Ids.Across2, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Across2, 2000);
		var Across3 = new ProductDefinition(ProductGlobals.Pitches.Ids.Across3, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Across3, 2000);
		var Across4 = new ProductDefinition(ProductGlobals.Pitches.Ids.Across4, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Across4, 2000);

		var Parallel1 = new ProductDefinition(ProductGlobals.Pitches.Ids.Parallel1, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Parallel1, 2000);
		var Parallel2 = new ProductDefinition(ProductGlobals.Pitches.Ids.Parallel2, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Parallel2, 2000);
		var Parallel3 = new ProductDefinition(ProductGlobals.Pitches.Ids.Parallel3, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Parallel3, 2000);
		var Parallel4 = new ProductDefinition(ProductGlobals.Pitches.Ids.Parallel4, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Parallel4, 2000);

		var Chalk = new ProductDefinition(ProductGlobals.Pitches.Ids.Chalk, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Chalk, 2000);
		var Sand = new ProductDefinition(ProductGlobals.Pitches.Ids.Sand, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Sand, 2000);
		var Asphalt = new ProductDefinition(ProductGlobals.Pitches.Ids.Asphalt, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Asphalt, 2000);
		var Futsal = new ProductDefinition(ProductGlobals.Pitches.Ids.Futsal, ProductCategory.Pitch, ProductGlobals.Pitches.Keys.Futsal, 2000);


		// Pitch pack 4 lists Sand, Asphalt, Futsal and Chalk in that order. Order inside a pack
		// does not affect lookups here, because GetProductsByIdList returns its matches in
		// catalogue order.
		var pack1 = new ProductDefinition(ProductGlobals.Pitches.PackIds.Pack1, ProductCategory.PitchPack, ProductGlobals.Pitches.PackKeys.Pack1, 7000,
										  new List<string> { Pitch4.Id, Pitch5.Id, Pitch6.Id, Pitch7.Id }, appStore: "pitch_pack1", playStore: "pitch_pack1");

		var pack2 = new ProductDefinition(ProductGlobals.Pitches.PackIds.Pack2, ProductCategory.PitchPack, ProductGlobals.Pitches.PackKeys.Pack2, 7000,
										  new List<string> { Across1.Id, Across2.Id, Across3.Id, Across4.Id }, appStore: "pitch_pack2", playStore: "pitch_pack2");

		var pack3 = new ProductDefinition(ProductGlobals.Pitches.PackIds.Pack3, ProductCategory.PitchPack, ProductGlobals.Pitches.PackKeys.Pack3, 7000,
										  new List<string> { Parallel1.Id, Parallel2.Id, Parallel3.Id, Parallel4.Id }, appStore: "pitch_pack3", playStore: "pitch_pack3");

		var pack4 = new ProductDefinition(ProductGlobals.Pitches.PackIds.Pack4, ProductCategory.PitchPack, ProductGlobals.Pitches.PackKeys.Pack4, 7000,
										  new List<string> { Sand.Id, Asphalt.Id, Futsal.Id, Chalk.Id }, appStore: "pitch_pack4", playStore: "pitch_pack4");



		// Appended after every ball entry, so pitch results come after ball results in
		// GetDefinitions. The four packs follow the sixteen singles listed.
		_definitions.AddRange(new List<ProductDefinition> { Pitch4, Pitch5, Pitch6, Pitch7, Across1, Across2, Across3, Across4, Parallel1, Parallel2, Parallel3, Parallel4, 
			Chalk, Sand, Asphalt, Futsal, pack1, pack2, pack3, pack4 });
	}
}
