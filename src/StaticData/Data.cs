/*
 * Holds static game data in memory, with one public dictionary per record type keyed by a long id,
 * plus a plain list of bot name strings, all as public fields other code fills and reads.
 */
using System.Collections.Generic;
using StaticData;
using UnityEngine;

namespace StaticData
{
    public partial class Data
    {
        /// <summary>
        /// Every table starts empty rather than null, so reading a table or checking for a key
        /// before any data is loaded finds nothing instead of throwing.
        /// </summary>
        public Dictionary<long, bullet> bullet = new Dictionary<long, bullet>();
        public Dictionary<long, bullet_type> bullet_type = new Dictionary<long, bullet_type>();
        public Dictionary<long, dungeon> dungeon = new Dictionary<long, dungeon>();
        public Dictionary<long, interactor> interactor = new Dictionary<long, interactor>();
        public Dictionary<long, prices> prices = new Dictionary<long, prices>();
        public Dictionary<long, seasons> seasons = new Dictionary<long, seasons>();
        public Dictionary<long, text> text = new Dictionary<long, text>();
        /// <summary>
        /// Unlike the tables, bot names have no id key, so entries are reached by position and may
        /// repeat.
        /// </summary>
        public List<string> botNames = new List<string>();
        public Dictionary<long, tower> tower = new Dictionary<long, tower>();
        public Dictionary<long, tower_upgrades> tower_upgrades = new Dictionary<long, tower_upgrades>();
        public Dictionary<long, vehicle> vehicle = new Dictionary<long, vehicle>();
        public Dictionary<long, waves> waves = new Dictionary<long, waves>();
        public Dictionary<long, weapon> weapon = new Dictionary<long, weapon>();
        public Dictionary<long, weapon_type> weapon_type = new Dictionary<long, weapon_type>();
    }
}
