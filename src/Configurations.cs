/*
 * Parses the balance data from the Configurations text asset through
 * SaveGameStateManager.ParseXMLData on the first GetSingleton call and keeps the result for every
 * later call. Building, piece and unit lookups first filter their list by type and then go through
 * ForLevel. The role getters (defensive, generator, storage, housing, training, builder), the
 * allow lookups and the troop and ammo getters start from GetBuildingConfigurations or
 * GetBaseTrainedConfigurations and read one field of the entry found. These getters dereference
 * that entry, so a type with no entry at or below the asked level throws NullReferenceException. A
 * role element missing from the entry comes back as null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Game balance read once from Resources/Configurations.xml. Each entry holds one type at one
/// level; a level above the highest listed one gets that highest entry, so next-level lookups at
/// the maximum level show the maximum level's values.
/// </summary>
public class Configurations {

	/// <summary>
	/// Null until the first GetSingleton call; from then on every caller shares the same parsed
	/// object and its public lists.
	/// </summary>
	private static Configurations singleton;

	/// <summary>
	/// With XmlElement on a list, XmlSerializer expects the entries as repeated sibling elements
	/// named Building inside the root element, with no wrapping list element; the same holds for
	/// the four lists below.
	/// </summary>
	[XmlElement("Building")]
	public List<BuildingConfiguration> buildings = new List<BuildingConfiguration>();
	[XmlElement("Piece")]
	public List<PieceConfiguration> pieces = new List<PieceConfiguration>();
	[XmlElement("Unit")]
	public List<BaseTrainedConfiguration> units = new List<BaseTrainedConfiguration>();
	[XmlElement("Level")]
	public List<LevelConfiguration> levels = new List<LevelConfiguration>();
	[XmlElement("AudioEvent")]
	public List<AudioEventConfiguration> audioEvents = new List<AudioEventConfiguration>();

	public static Configurations GetSingleton() {
		if (singleton == null) {
			// Resources.Load returns null when no Configurations asset is found in a Resources
			// folder, and reading text then throws; singleton stays null in that case, so a later
			// call tries the load again.
			singleton = SaveGameStateManager.ParseXMLData<Configurations>(Resources.Load<TextAsset>("Configurations").text);
		}
		return singleton;
	}

	/// <summary>
	/// The entry with the highest level not above the asked one; null when the type has none.
	/// </summary>
	private static T ForLevel<T>(IEnumerable<T> entries, int level) where T : LevelEntry {
		// With entries at levels 1, 2 and 3, level 5 keeps all three and returns level 3, level 2
		// returns level 2, and level 0 keeps none, so FirstOrDefault gives null; as
		// OrderByDescending is stable, of two entries with the same level the one listed first
		// wins.
		return entries.Where(x => x.level <= level).OrderByDescending(x => x.level).FirstOrDefault();
	}

	public BuildingConfiguration GetBuildingConfigurations(BuildingPiece.BuildingType type, int level) {
		return ForLevel(buildings.Where(x => x.type == type), level);
	}

	public int MaxLevel(BuildingPiece.BuildingType type) {
		// Max over an empty sequence of ints throws InvalidOperationException, so asking for a
		// type with no entries fails here rather than returning 0.
		return buildings.Where(x => x.type == type).Max(x => x.level);
	}

	public int MaxLevel(ConstructionPiece.PieceType type) {
		return pieces.Where(x => x.type == type).Max(x => x.level);
	}

	public PieceConfiguration GetPieceConfigurations(ConstructionPiece.PieceType type, int level) {
		return ForLevel(pieces.Where(x => x.type == type), level);
	}

	public DefensiveConfiguration GetDefensiveTowerConfigurations(BuildingPiece.BuildingType type, int level) {
		// defensive is null when the found entry has no defensive element; the five getters below
		// behave the same for their own elements.
		return GetBuildingConfigurations(type, level).defensive;
	}

	public GeneratorConfiguration GetGeneratorConfigurations(BuildingPiece.BuildingType type, int level) {
		return GetBuildingConfigurations(type, level).generator;
	}

	public StorageConfiguration GetStorageConfigurations(BuildingPiece.BuildingType type, int level) {
		return GetBuildingConfigurations(type, level).storage;
	}

	public HousingConfiguration GetHousingConfigurations(BuildingPiece.BuildingType type, int level) {
		return GetBuildingConfigurations(type, level).housing;
	}

	public TrainingConfiguration GetTrainingConfigurations(BuildingPiece.BuildingType type, int level) {
		return GetBuildingConfigurations(type, level).training;
	}

	public BuilderConfiguration GetBuilderConfigurations(BuildingPiece.BuildingType type, int level) {
		return GetBuildingConfigurations(type, level).builder;
	}

	/// <summary>
	/// How many rooms of the target type an enabler room of this type and level allows; 0 when it
	/// names no such target.
	/// </summary>
	public int GetAllowedBuildingsAmount(BuildingPiece.BuildingType enablerType, int enablerLevel, BuildingPiece.BuildingType target) {
		AllowedBuilding allowed = GetAllowed(enablerType, enablerLevel, target);
		// The enabler's level goes through ForLevel like any building, so past its highest listed
		// level it keeps the allowances of that level.
		return allowed == null ? 0 : allowed.amount;
	}

	public int GetAllowedBuildingsLevel(BuildingPiece.BuildingType enablerType, int enablerLevel, BuildingPiece.BuildingType target) {
		AllowedBuilding allowed = GetAllowed(enablerType, enablerLevel, target);
		return allowed == null ? 0 : allowed.level;
	}

	private AllowedBuilding GetAllowed(BuildingPiece.BuildingType enablerType, int enablerLevel, BuildingPiece.BuildingType target) {
		// List.Find returns the first allow element naming target, so later duplicates are
		// ignored, and it returns null when none matches.
		return GetBuildingConfigurations(enablerType, enablerLevel).allows.Find(x => x.target == target);
	}

	public BaseTrainedConfiguration GetBaseTrainedConfigurations(AerialLauncher.AmmoType type, int level) {
		return ForLevel(units.Where(x => x.type == type), level);
	}

	public TroopConfiguration GetTroopConfigurations(AerialLauncher.AmmoType type, int level) {
		// troop stays null for a unit entry written without a troop element, and ammo likewise in
		// GetAmmoConfigurations.
		return GetBaseTrainedConfigurations(type, level).troop;
	}

	public AmmoConfiguration GetAmmoConfigurations(AerialLauncher.AmmoType type, int level) {
		return GetBaseTrainedConfigurations(type, level).ammo;
	}

	/// <summary>
	/// PvE levels in the order they are played.
	/// </summary>
	public List<LevelConfiguration> GetLevelConfigs() {
		// Returns the list itself, not a copy, so changes a caller makes to it are seen by every
		// later caller; SelectTarget makes one level button per entry.
		return levels;
	}

	public List<AudioEventConfiguration> GetAudioEventConfigurations() {
		return audioEvents;
	}

	public class LevelEntry {
		/// <summary>
		/// When the attribute is absent the initializer stays, so an entry without level counts as
		/// level 1.
		/// </summary>
		[XmlAttribute] public int level = 1;
	}

	/// <summary>
	/// A span of time written as hours, minutes and seconds; ToInt gives whole seconds.
	/// </summary>
	public class Duration {
		[XmlAttribute] public int hours;
		[XmlAttribute] public int minutes;
		[XmlAttribute] public int seconds;

		public int ToInt() {
			// For example hours 1, minutes 30, seconds 15 gives (1*60+30)*60+15 = 5415 seconds;
			// fields are not range-checked, so minutes 90 simply adds 5400 seconds.
			return (hours * 60 + minutes) * 60 + seconds;
		}
	}

	public class BuildingConfiguration : LevelEntry {
		[XmlAttribute] public BuildingPiece.BuildingType type;
		[XmlAttribute] public ResourceManager.ResourceType costResource;
		[XmlAttribute] public int buildingCost;
		[XmlAttribute] public int hitPoints;
		[XmlAttribute] public float mass;
		/// <summary>
		/// XmlSerializer reads a list-typed attribute as whitespace-separated tokens, each of which
		/// must match a TargetTag member name; the other list attributes in this file follow the
		/// same rule.
		/// </summary>
		[XmlAttribute] public List<Target.TargetTag> targetTagsArray = new List<Target.TargetTag>();
		/// <summary>
		/// A child element with hours, minutes and seconds attributes; when absent it stays the
		/// initial Duration, which gives 0 seconds.
		/// </summary>
		public Duration buildingTime = new Duration();
		public DefensiveConfiguration defensive;
		public GeneratorConfiguration generator;
		public StorageConfiguration storage;
		public HousingConfiguration housing;
		public TrainingConfiguration training;
		public BuilderConfiguration builder;
		/// <summary>
		/// Each allow child element adds one AllowedBuilding; with none the list stays empty, and
		/// GetAllowed then returns null.
		/// </summary>
		[XmlElement("allow")]
		public List<AllowedBuilding> allows = new List<AllowedBuilding>();
	}

	public class AllowedBuilding {
		[XmlAttribute] public BuildingPiece.BuildingType target;
		/// <summary>
		/// amount and level are what GetAllowedBuildingsAmount and GetAllowedBuildingsLevel return
		/// for this target.
		/// </summary>
		[XmlAttribute] public int amount;
		[XmlAttribute] public int level;
	}

	public class DefensiveConfiguration {
		[XmlAttribute] public float reloadTime;
		[XmlAttribute] public float minRange;
		[XmlAttribute] public float maxRange;
		[XmlAttribute] public float damage;
		[XmlAttribute] public float splashRadius;
		[XmlAttribute] public float explosiveForce;
		[XmlAttribute] public bool supportInDirect;
		[XmlAttribute] public bool supportDirect;
		[XmlAttribute] public List<Target.TargetTag> preferredTargetsArray = new List<Target.TargetTag>();
	}

	public class GeneratorConfiguration {
		[XmlAttribute] public int incomePerHour;
		[XmlAttribute] public int capacity;
	}

	public class StorageConfiguration {
		[XmlAttribute] public int capacity;
	}

	public class HousingConfiguration {
		[XmlAttribute] public int capacity;
	}

	public class TrainingConfiguration {
		[XmlAttribute] public int capacity;
		[XmlAttribute] public List<AerialLauncher.AmmoType> allowedUnitsArray = new List<AerialLauncher.AmmoType>();
	}

	public class BuilderConfiguration {
		[XmlAttribute] public int builders;
	}

	public class PieceConfiguration : LevelEntry {
		[XmlAttribute] public ConstructionPiece.PieceType type;
		[XmlAttribute] public float hitpoints;
		[XmlAttribute] public float hingeBreakAngle;
		[XmlAttribute] public float hingeBreakForce;
		[XmlAttribute] public float hingeMotorForce;
		[XmlAttribute] public float massPerMeter;
		[XmlAttribute] public int buildingCost;
		[XmlAttribute] public int materialMultiplier;
		[XmlAttribute] public bool onlyVertical;
	}

	/// <summary>
	/// What training one unit takes: housing space, mana and time. Troops also carry their fight
	/// stats, launched ammo its mass.
	/// </summary>
	public class BaseTrainedConfiguration : LevelEntry {
		[XmlAttribute] public AerialLauncher.AmmoType type;
		[XmlAttribute] public int size;
		[XmlAttribute] public int cost;
		public Duration buildingTime = new Duration();
		public TroopConfiguration troop;
		public AmmoConfiguration ammo;
	}

	public class TroopConfiguration {
		[XmlAttribute] public float hitpoints;
		[XmlAttribute] public float attackSpeed;
		[XmlAttribute] public float damage;
		[XmlAttribute] public float movementSpeed;
		[XmlAttribute] public float attackRange;
		[XmlAttribute] public bool ignoreWalls;
		[XmlAttribute] public List<Target.TargetTag> preferredTargetsArray = new List<Target.TargetTag>();
		[XmlAttribute] public List<Target.TargetTag> targetTagsArray = new List<Target.TargetTag>();
	}

	public class AmmoConfiguration {
		[XmlAttribute] public float mass;
	}

	public class LevelConfiguration {
		[XmlAttribute] public string id;
		[XmlAttribute] public string fileName;
		[XmlAttribute] public string name;
		[XmlAttribute] public int gold;
		[XmlAttribute] public int mana;
		[XmlAttribute] public int castleLevel;
		[XmlAttribute] public UILevelButton.LevelIconType iconType;
	}

	public class AudioEventConfiguration {
		[XmlAttribute] public string eventKey;
		/// <summary>
		/// volume defaults to 1 when the attribute is absent, whereas the variation and pitch
		/// fields default to 0.
		/// </summary>
		[XmlAttribute] public float volume = 1f;
		[XmlAttribute] public float volumeVariation;
		[XmlAttribute] public float pitchMod;
		[XmlAttribute] public float pitchVariation;
		/// <summary>
		/// Since the names are whitespace-separated tokens, a clip name that contains a space
		/// cannot be listed here.
		/// </summary>
		[XmlAttribute] public List<string> clipNames = new List<string>();
	}
}
