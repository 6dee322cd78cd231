/*
 * Holds the six factions, built lazily and given localized names, and lets callers reach them by
 * storage position, by a fixed display order or through ForEach. Saving and loading walk the same
 * array in the same order. Loading fills the faction objects that Initialize already created.
 */
using System;
using System.IO;
using Alpha;
using UnityEngine;

public class Factions : ISerializable
{
    Faction[] _all;

    Faction _clergy;
    Faction _army;
    Faction _people;
    Faction _elite;
    Faction _sages;
    Faction _rascals;

    /// <summary>
    /// Ordered(i) reads ORDER[i] and uses that Names value as a position in _all, so Ordered(0)
    /// returns the faction at index (int)Names.Elite.
    /// </summary>
    public static readonly int[] ORDER = new int[]
    {
        (int) Names.Elite,
        (int) Names.Clergy,
        (int) Names.Sages,
        (int) Names.People,
        (int) Names.Rascals,
        (int) Names.Army
    };

    public Factions() {
        Initialize(); }

    public Factions(BinaryReader reader) { 
        Initialize();
        Deserialize(reader);
    }

    void Initialize()
    {
        // The lazy getters create each faction here. The name key is "Faction." plus KeyName, for
        // example "Faction.Clergy".
        _all = new Faction[] { Clergy, Army, People, Elite, Sages, Rascals };

        foreach (var faction in _all)
            faction.Name = LangLibrary.GetText("Faction." + faction.KeyName);
    }

    public int Length => _all.Length;
    public Faction this[int i] => _all[i];
    public Faction Ordered(int i) => _all[ORDER[i]];


    public void ForEach(Action<Faction> action)
    {
        for (var i = 0; i < _all.Length; i++)
            action(_all[i]);
    }

    public Faction Clergy => _clergy ?? (_clergy = new Faction() { Id = (int)Names.Clergy, KeyName = Names.Clergy.ToString() });
    public Faction Army => _army ?? (_army = new Faction() { Id = (int)Names.Army, KeyName = Names.Army.ToString() });
    public Faction People => _people ?? (_people = new Faction() { Id = (int)Names.People, KeyName = Names.People.ToString() });
    public Faction Elite => _elite ?? (_elite = new Faction() { Id = (int)Names.Elite, KeyName = Names.Elite.ToString() });
    public Faction Sages => _sages ?? (_sages = new Faction() { Id = (int)Names.Sages, KeyName = Names.Sages.ToString() });
    public Faction Rascals => _rascals ?? (_rascals = new Faction() { Id = (int)Names.Rascals, KeyName = Names.Rascals.ToString() });
    
    public void Serialize(BinaryWriter writer)
    {
        foreach (var faction in _all)
            faction.Serialize(writer);
    }

    public void Deserialize(BinaryReader reader)
    {
        foreach (var faction in _all)
            faction.Deserialize(reader);
    }
}
