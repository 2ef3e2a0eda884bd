/*
 * Chooses jersey textures for a match from the Resources folder. The home side always loads
 * "Jerseys/" plus its code. The away side switches to the "_alt" variant when both codes appear in
 * the same similar-kit group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KitService
{
	/// <summary>
	/// Codes in the same inner list are treated as clashing kits; a code absent from every group
	/// never clashes with another code.
	/// </summary>
	private static List<List<string>> _kitGroups = new List<List<string>>
	{
		new List<string>
		{
			"ARG",
			"CRO",
			"ENG",
			"FRA",
			"GER",
			"POL",
			"RUS",
			"SUI",
			"PAR"
		},
		new List<string>
		{
			"BEL",
			"CZE",
			"ESP",
			"IRI",
			"MKD",
			"POR",
			"SRB",
			"TUR",
			"CAN",
			"CHI",
			"CHN",
			"EGY",
			"KOR"
		},
		new List<string>
		{
			"CMR",
			"MEX",
			"NGR",
			"RSA"
		},
		new List<string>
		{
			"ITA",
			"RUS",
			"JPN",
			"URU",
			"USA"
		},
		new List<string>
		{
			"BRA"
		},
		new List<string>
		{
			"NED"
		},
		new List<string>
		{
			"AUS"
		}
	};

	/// <summary>
	/// Both codes are upper-cased, so "arg" matches "ARG". The same code passed twice returns true
	/// if it is in any group, for example BRA and BRA; an unlisted code such as "XYZ" always
	/// returns false.
	/// </summary>
	public static bool HaveSimilarKits(string home, string away)
	{
		// RUS is in two groups, so the group sought holds both codes.
		List<string> sharedKitGroup = (from g in KitService._kitGroups
		where g.Contains(home.ToUpper()) && g.Contains(away.ToUpper())
		select g).FirstOrDefault<List<string>>();
		return sharedKitGroup != null;
	}

	public static Texture HomeKit(Country home, Country away)
	{
		return KitService.HomeKit(home.countryCode, away.countryCode);
	}

	public static Texture HomeKit(string home, string away)
	{
		// The away code is ignored; the home jersey never changes with the opponent.
		return Resources.Load<Texture>(string.Format("Jerseys/{0}", home));
	}

	public static Texture AwayKit(Country home, Country away)
	{
		return KitService.AwayKit(home.countryCode, away.countryCode);
	}

	public static Texture AwayKit(string home, string away)
	{
		// Example: home ARG and away FRA share the first group, so "Jerseys/FRA_alt" is loaded;
		// away BRA loads "Jerseys/BRA". The code is used with its original casing.
		string kitSuffix = string.Empty;
		if (KitService.HaveSimilarKits(home, away))
		{
			kitSuffix = "_alt";
		}
		return Resources.Load<Texture>(string.Format("Jerseys/{0}{1}", away, kitSuffix));
	}
}
