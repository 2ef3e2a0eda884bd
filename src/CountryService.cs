/*
 * Loads the country list from a JSON text resource and answers lookups by id. It also steps to the
 * next or previous country, wrapping around at either end of the list. Init must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CountryService
{
	private List<Country> _countries;

	public void Init(string filename)
	{
		TextAsset textAsset = Resources.Load(filename) as TextAsset;
		Countries countries = JsonUtility.FromJson<Countries>(textAsset.text);
		this._countries = countries.countries.ToList<Country>();
	}

	public List<Country> AllCountries()
	{
		// Returns a copy, so callers cannot reorder the list that the neighbour lookups index
		// into.
		return new List<Country>(this._countries);
	}

	public Country GetCountryWithId(int id)
	{
		return this._countries.Find((Country c) => c.id == id);
	}

	public Country GetCountryAfterCountryWithId(int id)
	{
		Country country = this.GetCountryWithId(id);
		// An unknown id makes IndexOf return -1; in the "after" lookup this becomes index 0, so
		// the first country is returned.
		int index = this._countries.IndexOf(country);
		// Wraps around; with 10 countries, the one after index 9 is index 0.
		if (index == this._countries.Count - 1)
		{
			index = 0;
		}
		else
		{
			index++;
		}
		return this._countries[index];
	}

	public Country GetCountryBeforeCountryWithId(int id)
	{
		Country country = this.GetCountryWithId(id);
		int index = this._countries.IndexOf(country);
		// Wraps the other way; with 10 countries, the one before index 0 is index 9.
		if (index == 0)
		{
			index = this._countries.Count - 1;
		}
		else
		{
			index--;
		}
		return this._countries[index];
	}
}
