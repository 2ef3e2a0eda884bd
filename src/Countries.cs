using System;

/// <summary>
/// The shape of the countries resource for JsonUtility: {"countries":[...]}.
/// </summary>
[Serializable]
public class Countries
{
    public Country[] countries;
}
