/*
 * Row classes for the static data tables. StaticDb.Load fills each public dbfield by reflection,
 * building it through the single-value constructor from the column text converted to T. A column
 * missing from the file leaves its field at default, so Value reads 0 or null. The empty classes
 * have no fields to fill.
 */
namespace StaticData
{
    /// <summary>
    /// One field of a table row; every field is read as field.Value.
    /// </summary>
    public struct dbfield<T>
    {
        /// <summary>
        /// Chaining to this() fully initialises the struct before the auto-property's private
        /// setter is used.
        /// </summary>
        public dbfield(T value) : this() { Value = value; }

        public T Value { get; private set; }
    }

    public class dungeon
    {
        /// <summary>
        /// Load takes each row's key from the id column and parses it as a long.
        /// </summary>
        public dbfield<int> id, show_in_game, season_id, sort_order, wins_fornextunlock, startenergy, price_ingoldcube, price_insilvercoin;
        public dbfield<string> name;
    }

    public class waves
    {
        public dbfield<int> id, dungeonid, number, count, spawnlimit, spawntimer, vehicleid, weaponid, behavior, speed, attackspeed, hardness, damage,
            oneenemy_reward_ingoldcube, oneenemy_reward_insilvercoin, energy_eachbot;
    }

    public class prices
    {
        public dbfield<string> itemname;
        public dbfield<int> price_ingoldcube, price_insilvercoin;
    }

    public class vehicle
    {
        public dbfield<int> isflying, damage, hardness;
    }

    // Tables whose fields no script reads yet.
    public class bullet { }
    public class bullet_type { }
    public class interactor { }
    public class seasons { }
    public class text { }
    public class tower { }
    public class tower_upgrades { }
    public class weapon { }
    public class weapon_type { }
}
