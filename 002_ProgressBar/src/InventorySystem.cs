/*
 * Holds game-wide integer constants grouped into classes (regions, sounds, difficulty, scenarios,
 * characters, weapon stats, item ids, enemy types) plus the serializable data classes for
 * inventory items, inventories and people. Item ids link the two groups: each weapon's
 * compatible-ammo constant is an Items value. InventorySystem.IsThereRoom uses those ids with the
 * weapons' combined-size caps to decide whether a pickup fits. Person supplies clamped health,
 * which GamePlayer and GameEnemy inherit through their constructors.
 */
using UnityEngine;
using System;


/// <summary>
/// Each region constant is an index into regionName; for example EUROPE = 4 selects "eu".
/// regionName is an instance field, so reading it needs a RegionNum object.
/// </summary>
public class RegionNum
{
	public const int BEST_PING = 0; 
	public const int ASIA = 1;
	public const int AUSTRALIA = 2; 
	public const int CANADA = 3; 
	public const int EUROPE = 4;
	public const int INDIA = 5;
	public const int JAPAN = 6;
	public const int SOUTH_AMERICA = 7;
	public const int SOUTH_KOREA = 8;
	public const int USEAST = 9;
	public const int USWEST = 10;
	
	/// <summary>
	/// The order must match the constants above. Index 0, BEST_PING, maps to "none", and there are
	/// 11 entries for constants 0 to 10.
	/// </summary>
	public string[] regionName = new string[]{"none", "asia", "au", "cae", "eu", "in", "jp", "sa", "kr", "us", "usw"};
}



public class GameInfo
{
    public const string gameVersion = "1.0PC";
    public const float GLOBAL_AUDIO_SCALE = 3f;
}


public class Constants
{
	public const float AUDIOFALLOFF = 4.5f;
	public const float AUDIOSTART = 0.1f;
}

/// <summary>
/// Sound ids run contiguously from 0 to 25 with no gaps.
/// </summary>
public class Sounds
{
	public const int PUNCH = 0;
	public const int KNIFE = 1;
    public const int HANDGUNFIRE = 2;
	public const int PISTOLFIRE = 3;
	public const int MAGNUMFIRE = 4;
	public const int SHOTGUNFIRE = 5;
	public const int ARFIRE = 6;
    public const int HANDGUNRELOAD = 7;
	public const int PISTOLRELOAD = 8;
	public const int MAGNUMRELOAD = 9;
	public const int SHOTGUNRELOAD = 10;
	public const int ARRELOAD = 11;
    public const int PLAYERHIT = 12;
	public const int ZOMBIEHIT = 13;
	public const int EMPTYGUN = 14;
	public const int AIMGUN = 15;
	public const int CRITICAL = 16;
	public const int STRIKEHIT = 17;
	public const int ZOMBIEEAT = 18;
	public const int VOMIT = 19;
	public const int GRENADEFIRE = 20;
	public const int GRRELOAD = 21;
	public const int POWERUPDAMAGE = 22;
	public const int POWERUPCREDITS = 23;
	public const int BARRICADE = 24;
	public const int BROKENWEAPON = 25;
}

public class Difficulty
{
    public const int NORMAL = 0;
    public const int HARD = 1;
    public const int BIOHAZARD = 2;
	/// <summary>
	/// 99 lies outside the 0 to 2 range used by the real difficulty levels, so it cannot collide
	/// with them.
	/// </summary>
	public const int INVALID = 99;
}

public class Scenario 
{
    /// <summary>
    /// Scenario ids run contiguously from 0 to 8.
    /// </summary>
    public const int TUTORIAL = 0;
    public const int OUTBREAK = 1;
    public const int CHASMAL = 2;
    public const int MIASMA = 3;
    public const int ENKINDLE = 4;
    public const int LAB = 5;
    public const int LYCEUM = 6;
    public const int SUNKEN = 7;
    public const int TORRID = 8;
}

public class Character
{
    /// <summary>
    /// Character ids run from 0 to 3.
    /// </summary>
    public const int MASON = 0;
    public const int ALENDRA = 1;
    public const int ETHAN = 2;
    public const int QUIES = 3;
}

public class Weapon
{
	/// <summary>
	/// Equals the highest per-weapon PIERCE value below, which MAGNUM and SHOTGUNB both reach.
	/// </summary>
	public const int MAXIMUM_BULLET_PIERCE = 3;

	public const float MELEE_FIRE_COOLDOWN = 1.2f;
	public const int MELEE_DAMAGE = 25;
	public const float MELEE_KNOCKBACK = 45;
	public const int MELEE_CRITICAL = 0;

	/// <summary>
	/// Melee groups give cooldown, damage, knockback, durability and critical values. Punch has no
	/// durability entry.
	/// </summary>
	public const float KNIFE_FIRE_COOLDOWN = 1.2f;
	public const int KNIFE_DAMAGE = 80;
	public const float KNIFE_KNOCKBACK = 35;
	public const int KNIFE_DURABILITY = 20;
	public const int KNIFE_CRITICAL = 10;

	public const float AXE_FIRE_COOLDOWN = 1.5f;
	public const int AXE_DAMAGE = 130;
	public const float AXE_KNOCKBACK = 45;
	public const int AXE_DURABILITY = 10;
	public const int AXE_CRITICAL = 12;

	public const float PICK_FIRE_COOLDOWN = 1.7f;
	public const int PICK_DAMAGE = 150;
	public const float PICK_KNOCKBACK = 45;
	public const int PICk_DURABILITY = 10;
	public const int PICK_CRITICAL = 20;

	//Pistol
	public const int PISTOL_MAX_CLIP = 9;
	public const float PISTOL_FIRE_COOLDOWN = 0.7f;
	public const float PISTOL_RELOAD_COOLDOWN = 2.5f;
	/// <summary>
	/// COMPATIBLE_AMMO constants are Items ids, so renumbering Items changes them too. All three
	/// pistols and the handgun share HandgunMagazine.
	/// </summary>
	public const int PISTOL_COMPATIBLE_AMMO = Items.HandgunMagazine;
	public const int PISTOL_DAMAGE = 125;
	public const float PISTOL_KNOCKBACK = 3.5f;
	public const float PISTOL_RANGE = 2.5f;
	public const int PISTOL_PIERCE = 1;
	public const int PISTOL_CRITICAL = 40;

	public const int PISTOLB_MAX_CLIP = 23;
	public const float PISTOLB_FIRE_COOLDOWN = 0.2f;
	public const float PISTOLB_RELOAD_COOLDOWN = 2.5f;
	public const int PISTOLB_COMPATIBLE_AMMO = Items.HandgunMagazine;
	public const int PISTOLB_DAMAGE = 65;
	public const float PISTOLB_KNOCKBACK = 1.4f;
	public const float PISTOLB_RANGE = 2;
	public const int PISTOLB_PIERCE = 1;
	public const int PISTOLB_CRITICAL = 20;

	public const int PISTOLC_MAX_CLIP = 4;
	public const float PISTOLC_FIRE_COOLDOWN = 1.5f;
	public const float PISTOLC_RELOAD_COOLDOWN = 3.5f;
	public const int PISTOLC_COMPATIBLE_AMMO = Items.HandgunMagazine;
	public const int PISTOLC_DAMAGE = 175;
	public const float PISTOLC_KNOCKBACK = 6f;
	public const float PISTOLC_RANGE = 2.5f;
	public const int PISTOLC_PIERCE = 2;
	public const int PISTOLC_CRITICAL = 10;

	//Handgun
	public const int HANDGUN_MAX_CLIP = 15;
	/// <summary>
	/// The COMBINED_SIZE caps are the largest stack IsThereRoom allows for that ammo item. Only the
	/// base variants define one, and the B variants share the same ammo item, so the base cap
	/// applies to them too.
	/// </summary>
	public const int HANDGUN_MAX_CLIP_COMBINED_SIZE = 50;
	public const float HANDGUN_FIRE_COOLDOWN = 0.55f;
	public const float HANDGUN_RELOAD_COOLDOWN = 2.5f;
	public const int HANDGUN_COMPATIBLE_AMMO = Items.HandgunMagazine;
	public const int HANDGUN_DAMAGE = 100;
	public const float HANDGUN_KNOCKBACK = 2.5f;
	public const float HANDGUN_RANGE = 2;
	public const int HANDGUN_PIERCE = 1;
	public const int HANDGUN_CRITICAL = 50;

	//Shotgun
	public const int SHOTGUN_MAX_CLIP = 8;
	public const int SHOTGUN_MAX_CLIP_COMBINED_SIZE = 20;
	public const float SHOTGUN_FIRE_COOLDOWN = 1f;
	public const float SHOTGUN_RELOAD_COOLDOWN = 2.5f;
	public const int SHOTGUN_COMPATIBLE_AMMO = Items.ShotgunShells;
	public const int SHOTGUN_DAMAGE = 60;
	public const float SHOTGUN_KNOCKBACK = 4.75f;
	public const float SHOTGUN_RANGE = 1.05f;
	public const int SHOTGUN_PIERCE = 2;
	public const int SHOTGUN_CRITICAL = 30;

	public const int SHOTGUNB_MAX_CLIP = 5;
	public const float SHOTGUNB_FIRE_COOLDOWN = 1.1f;
	public const float SHOTGUNB_RELOAD_COOLDOWN = 2f;
	public const int SHOTGUNB_COMPATIBLE_AMMO = Items.ShotgunShells;
	public const int SHOTGUNB_DAMAGE = 54;
	public const float SHOTGUNB_KNOCKBACK = 5.25f;
	public const float SHOTGUNB_RANGE = 1.2f;
	public const int SHOTGUNB_PIERCE = 3;
	public const int SHOTGUNB_CRITICAL = 40;

	//Magnum
	public const int MAGNUM_MAX_CLIP = 6;
	public const int MAGNUM_MAX_CLIP_COMBINED_SIZE = 12;
	public const float MAGNUM_FIRE_COOLDOWN = 1.3f;
	public const float MAGNUM_RELOAD_COOLDOWN = 3f;
	public const int MAGNUM_COMPATIBLE_AMMO = Items.MagnumRounds;
	public const int MAGNUM_DAMAGE = 250;
	public const float MAGNUM_KNOCKBACK = 8f;
	public const float MAGNUM_RANGE = 2.4f;
	public const int MAGNUM_PIERCE = 3;
	public const int MAGNUM_CRITICAL = 1000;

	//AR
	public const int AR_MAX_CLIP = 20;
	public const int AR_MAX_CLIP_COMBINED_SIZE = 120;
	public const float AR_FIRE_COOLDOWN = 0.1f;
	public const float AR_RELOAD_COOLDOWN = 3f;
	public const int AR_COMPATIBLE_AMMO = Items.AssaultRifleRounds;
	public const int AR_DAMAGE = 60;
	public const float AR_KNOCKBACK = 1.4f;
	public const float AR_RANGE = 2f;
	public const int AR_PIERCE = 1;
	public const int AR_CRITICAL = 20;

	public const int ARB_MAX_CLIP = 10;
	public const float ARB_FIRE_COOLDOWN = 0.5f;
	public const float ARB_RELOAD_COOLDOWN = 2.5f;
	public const int ARB_COMPATIBLE_AMMO = Items.AssaultRifleRounds;
	public const int ARB_DAMAGE = 120;
	public const float ARB_KNOCKBACK = 4f;
	public const float ARB_RANGE = 2.8f;
	public const int ARB_PIERCE = 2;
	public const int ARB_CRITICAL = 40;

	//Grenade Launcher
	public const int GRA_MAX_CLIP = 6;
	/// <summary>
	/// IsThereRoom uses this cap for every GrenadeAmmo stack, so both grenade launchers share the
	/// limit of 18.
	/// </summary>
	public const int GRA_MAX_CLIP_COMBINED_SIZE = 18;
	public const float GRA_FIRE_COOLDOWN = 1f;
	public const float GRA_RELOAD_COOLDOWN = 3f;
	public const int GRA_COMPATIBLE_AMMO = Items.GrenadeAmmo;
	public const int GRA_DAMAGE = 250;
	public const float GRA_KNOCKBACK = 4f;
	public const float GRA_RANGE = 2;
	public const int GRA_PIERCE = 1;
	public const int GRA_CRITICAL = 20;

	public const int GRB_MAX_CLIP = 3;
	public const float GRB_FIRE_COOLDOWN = 1.5f;
	public const float GRB_RELOAD_COOLDOWN = 4f;
	public const int GRB_COMPATIBLE_AMMO = Items.GrenadeAmmo;
	public const int GRB_DAMAGE = 350;
	public const float GRB_KNOCKBACK = 4f;
	public const float GRB_RANGE = 1;
	public const int GRB_PIERCE = 1;
	public const int GRB_CRITICAL = 20;

}


public class Items
{
    /// <summary>
    /// 0 marks an empty slot, and IsThereRoom accepts any item into such a slot.
    /// </summary>
    public const int DefaultItem = 0;
    public const int Handgun = 1;
    public const int HandgunMagazine = 2;
    public const int AidSpray = 3;
    public const int GreenHerb = 4;
    public const int RedHerb = 5;
    public const int BlueHerb = 6;
    public const int PurpleHerb = 7;
    public const int Shotgun = 8;
    public const int ShotgunShells = 9;
    public const int GoldHerb = 10;
    public const int Magnum = 11;
    public const int MagnumRounds = 12;
    public const int SilverKey = 13;
    public const int GoldKey = 14;
    public const int AssaultRifle = 15;
    public const int AssaultRifleRounds = 16;
    public const int Knife = 17;
    public const int KeycardPlain = 18;
    public const int KeycardRed = 19;
    public const int KeycardBlue = 20;
    public const int KeycardYellow = 21;
    public const int KeycardOrange = 22;
    public const int Crank = 23;
    public const int Floppy = 24;
    public const int CD = 25;
    public const int C4 = 26;
    public const int Detonator = 27;
    public const int Pistol = 28;
    public const int Axe = 29;
    public const int Pick = 30;
    public const int PistolB = 31;
    public const int PistolC = 32;
    public const int Punch = 33;
    public const int ShotgunB = 34;
    public const int AssaultRifleB = 35;
    public const int GrenadeLauncherA = 36;
    public const int GrenadeLauncherB = 37;
    public const int GrenadeAmmo = 38;
}

public class EnemyTypes
{
    /// <summary>
    /// Enemy type ids run from 0 to 22 and are stored in GameEnemy.type.
    /// </summary>
    public const int Zombie = 0;
    public const int ZombieSeek = 1;
    public const int BruteUnkillableSeek = 2;
    public const int Brute = 3;
    public const int ZombiePoison = 4;
    public const int ZombieStrong = 5;
    public const int Hound = 6;
    public const int Monstrosity = 7;
    public const int ZombieSeekFire = 8;
    public const int ZombieHoundSeek = 9;
    public const int ZombieSeekStrong = 10;
    public const int ZombieSeekPoison = 11;
    public const int ZombieSeekMonstrosity = 12;
    public const int ZombieSeekBrute = 13;
    public const int ZombieSeekElectric = 14;
    public const int BruteElectric = 15;
    public const int BruteFire = 16;
    public const int ZombieSeekBruteFire = 17;
    public const int ZombieSeekBruteElectric = 18;
    public const int HoundNormal = 19;
    public const int HoundElectric = 20;
    public const int ZombieHoundSeekNormal = 21;
    public const int ZombieHoundSeekElectric = 22;
}

[Serializable]
public class InventoryItem
{
    /// <summary>
    /// Holds an Items id, not text.
    /// </summary>
    public int name;                // item type
    public int count;               // stack size
    public Transform transform;

    /// <summary>
    /// Leaves name at 0 (DefaultItem) and count at 0, the same values as an empty slot.
    /// </summary>
    public InventoryItem() {}
    public InventoryItem(int name, int count)
    {
        this.name = name;
        this.count = count;
    }
}


[Serializable]
public class InventorySystem
{
    /// <summary>
    /// IsThereRoom reads items[i].name for every i below inventorySize. Those entries must
    /// therefore be non-null, and inventorySize must not exceed the array length of 8.
    /// </summary>
    public InventoryItem[] items = new InventoryItem[8];              // the items in the inventory
    public int inventorySize = 4;
    /// <summary>
    /// Both selection indices start at -1, outside the slot range 0 to 7.
    /// </summary>
    public int equippedItem = -1;
    public int selectedItem = -1;
    /// <summary>
    /// Both start at -2, distinct from the -1 used by the selection fields above.
    /// </summary>
    public int multiplayerWeapon = -2;                        // weapon that is selected
    public int multiplayerState = -2;                         // weapon that is displayed to others

    

    /// <summary>
    /// Scans the first inventorySize slots in order and returns true at the first one that fits. An
    /// ammo type fits a slot holding the same item below its cap, or an empty slot; any other type
    /// fits only an empty slot. Example: with the handgun cap of 50, slot 0 holding HandgunMagazine
    /// ×50, slot 1 a Shotgun and slot 2 empty, slot 0 fails (50 is not below 50), slot 1 fails, and
    /// slot 2 returns true.
    /// </summary>
    public bool IsThereRoom ( int type )
    {
        int sizeLimit = 0;

        switch ( type )
        {
            // Types not listed keep sizeLimit at 0, but the stacking test below is skipped for
            // them anyway.
            case Items.HandgunMagazine:     sizeLimit = Weapon.HANDGUN_MAX_CLIP_COMBINED_SIZE; break;
            case Items.ShotgunShells:       sizeLimit = Weapon.SHOTGUN_MAX_CLIP_COMBINED_SIZE; break;
            case Items.MagnumRounds:        sizeLimit = Weapon.MAGNUM_MAX_CLIP_COMBINED_SIZE; break;
            case Items.AssaultRifleRounds:  sizeLimit = Weapon.AR_MAX_CLIP_COMBINED_SIZE; break;
            case Items.GrenadeAmmo:         sizeLimit = Weapon.GRA_MAX_CLIP_COMBINED_SIZE; break;
            default: break;
        }

        for ( int i = 0; i < this.inventorySize; i++ )
        {
            // This must list the same five ammo ids as the switch, or a stackable type would be
            // checked against a cap of 0.
            if (type == Items.HandgunMagazine || type == Items.ShotgunShells || type == Items.MagnumRounds || type == Items.GrenadeAmmo || type == Items.AssaultRifleRounds)
            {
                if (items[i].name == type && items[i].count < sizeLimit)
                {
                    return true;
                }
            }
            // Checked after the stacking test, so a matching partial stack is found in the same
            // pass as an empty slot.
            if ( items[i].name == Items.DefaultItem ) return true;
        }

        // Also the result when inventorySize is 0.
        return false;
    }

}

[Serializable]
public class Person
{
    public bool poisoned;                   // is it getting poisoned?
    public Transform transform;
    public int maxHealth = 100;
    public int health = 100;

    public Person() { }
    public Person(int health, int maxHealth, bool poisoned = false)
    {
        // Health is clamped only from above: Person(150, 100) stores 100, but a negative health
        // passes through unchanged.
        this.health = (health > maxHealth) ? maxHealth : health;
        this.maxHealth = maxHealth;
        this.poisoned = poisoned;
    }

}

[Serializable]
public class GamePlayer : Person 
{
    public int character;
    public bool lockpick;                   // can it pick locks?
    /// <summary>
    /// Each player gets its own InventorySystem, with eight slots and four of them in use.
    /// </summary>
    public InventorySystem inventory = new InventorySystem();
    public bool flashlight = true;          // is the flashlight on?
    public bool blockPlayerAction;

    public string name = "User";            // the player's name
    public float holdTime;

    public Zombie holdZombie;

    public Vector3 cameraPos = Vector3.zero;
    public float cameraDistance = 1.5f;
    public bool cameraFollowsPlayer = true;

    public int kills;
    public int shotsFired;
    public int shotsHitValid;

	public float invulnTime = 0;			// used for invincibility frames when getting picked up

	public bool mainPlayer;					// indicator whether or not the GamePlayer struct belongs to us--provides easy access without quering Playernetwork every time for this

    public GamePlayer() { }
    /// <summary>
    /// Forwards to Person, so the upper health clamp applies to players too.
    /// </summary>
    public GamePlayer(int health, int maxHealth, bool poisoned = false) : base(health, maxHealth, poisoned) { }
    

    
}


[Serializable]
public class GameEnemy : Person 
{
    public int type;                            // the enemy type
    public float speed = 220f;                    // speed
    public bool playerDetected;                 // has the player been spotted yet?
    public float detectionRadius = 10f;
    public bool isHoldingPlayer;                // is the enemy holding a player?
    public float holdingTime;                   // an amount of time that the enemy holds the player for
    public Player holdingPlayer;                // the player being held
    public InventoryItem[] dropItems;           // items to drop on death

    public GameEnemy() { }
    /// <summary>
    /// The default speed and detection radius match the field initializers, so both constructors
    /// start enemies with the same values.
    /// </summary>
    public GameEnemy(int type, int health, int maxHealth, float speed = 220f , float detectionRadius = 10, bool playerDetected = false, bool poisoned = false, InventoryItem[] dropItems = null) : base(health, maxHealth, poisoned)
    {
        this.type = type;
        this.playerDetected = playerDetected;
        this.speed = speed;
        this.detectionRadius = detectionRadius;

        // A null or empty array both leave dropItems null, so callers need to test only for null.
        if (dropItems != null && dropItems.Length > 0)
        {
            this.dropItems = dropItems;
        }
    }
}
