/*
 * Saves and restores castle, economy and troop data as XML, keeping each in PlayerPrefs under a
 * fixed key, writing numbered level files on export, and posting castle and economy XML through
 * NetworkManager. Awake indexes the exported level files, then loads the saved data once into
 * StaticGameUtility, or seeds it from resources. Change notices set a flag and post after two
 * seconds, so a burst of changes becomes one save. Import swaps in an exported level and loads the
 * Init scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
public class StorageModel
{
	public string buildingId;
	public ResourceManager.ResourceType resourceType;
}

/// <summary>
/// Training queue of one building: the queued troop types and the training start time.
/// </summary>
[System.Serializable]
public class TroopTrainingModel
{
	public string buildingId;
	public List<AerialLauncher.AmmoType> queuedTroops = new List<AerialLauncher.AmmoType>();
	public double trainingStarted;
}

[System.Serializable]
public class TroopHousingModel
{
	public string buildingId;
	public AerialLauncher.AmmoType type;
}

[System.Serializable]
public class TroopUpgradeModel
{
	public AerialLauncher.AmmoType type;
	public int level;
}

public class SaveGameStateManager : MonoBehaviour
{
    private static SaveGameStateManager singleton;
    public const string constructionFilename = "construction_data";
    private const string sketchFilename = "sketch_";
    public const string economyFilename = "economy_data";
    public const string troopFilename = "troop_data";

    public string importConstruction = ".xml";
    public string importEconomy = ".xml";
    public const string opponentConstructionFilename = "opponent_data";
    public bool useOpponents = false;
    public bool postCastle = false;
    public bool postEconomy = false;
	/// <summary>
	/// Maps a level number to its exported file paths, with construction first and economy second;
	/// updateDictionary rebuilds it.
	/// </summary>
	private Dictionary<int, string[]> levelFiles = new Dictionary<int, string[]>();
	/// <summary>
	/// The level that Import loads, counted from 1; values outside 1 to the number of indexed
	/// levels do nothing.
	/// </summary>
	public static int importLvlNumber = 0;
	/// <summary>
	/// Count of exported levels found on disk; Export raises it before saving, so new files get the
	/// next number.
	/// </summary>
	public static int totalLevels = 0;

	public class ConstructionData : System.ICloneable
    {
        public List<ConnectionPointModel> connectionPoints = new List<ConnectionPointModel>();
        public List<PieceModel> pieces = new List<PieceModel>();
        public List<BuildingModel> buildings = new List<BuildingModel>();

		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares its lists with the original.
		/// </summary>
		public System.Object Clone()
		{
			return this.MemberwiseClone();
		}
    }

    public class EconomyData : System.ICloneable
    {
        public List<GeneratorModel> generators = new List<GeneratorModel>();
        public List<StorageModel> storages = new List<StorageModel>();
        public List<TroopTrainingModel> troopTrainings = new List<TroopTrainingModel>();
		[System.NonSerialized]
		public List<TroopHousingModel> troopHousings = new List<TroopHousingModel>();
        public ResourcesMaterialModel resourceMaterialModel = new ResourcesMaterialModel();
		
		public System.Object Clone()
		{
			return this.MemberwiseClone();
		}
    }

    public class UpgradeData
    {
        public List<TroopUpgradeModel> troopUpgrades = new List<TroopUpgradeModel>();
    }
	
	public class TroopData
	{
		public List<TroopHousingModel> troopHousings = new List<TroopHousingModel>();
	}

    /// <summary>
    /// Searched for in the scene when Awake has not run yet; yields null if no instance exists.
    /// </summary>
    public static SaveGameStateManager GetSingleton()
    {
        if (!singleton)
            singleton = FindObjectOfType<SaveGameStateManager>();
        return singleton;
    }

    private void Awake()
    {
		// The level index is built before loading, so totalLevels matches the files on disk.
		updateDictionary();
        singleton = this;
        LoadState();
    }

    public void LoadState()
    {
        // Once dataLoaded is set, later calls leave the data in StaticGameUtility as it is.
        if (!StaticGameUtility.dataLoaded)
        {
            string constructionKey = !StaticGameUtility.useSketch ? constructionFilename : sketchFilename;
            ConstructionData constructionData = LoadData<ConstructionData>(constructionKey);
            EconomyData economyData = LoadData<EconomyData>(!StaticGameUtility.useSketch ? economyFilename : "sketch_economy_data");
            // Seeding needs both stored documents to be missing and opponents to be off; if only
            // one is missing, that one stays null.
            bool seeded = constructionData == null && !useOpponents && economyData == null;
            if (seeded)
            {
                constructionData = LoadConstructionDataFromResource("InitialConstructionData");
                economyData = LoadEconomyDataFromResource("InitialEconomyData");
                StoreData<ConstructionData>(constructionFilename, constructionData, false);
                StoreData<EconomyData>(economyFilename, economyData, false);
            }
            if (economyData != null)
            {
                // In attack mode the stored resource amounts and crystal lottery state are not
                // applied.
                if (GUIViewController.GetSingleton().currentViewMode != GUIViewController.ViewMode.ATTACK)
                {
                    StaticGameUtility.SetResource(ResourceManager.ResourceType.GOLD, economyData.resourceMaterialModel.goldAmount);
                    StaticGameUtility.SetResource(ResourceManager.ResourceType.MANA, economyData.resourceMaterialModel.manaAmount);
                    StaticGameUtility.SetResource(ResourceManager.ResourceType.CRYSTAL, economyData.resourceMaterialModel.crystalAmount);
                    CrystalLottery.info.count = economyData.resourceMaterialModel.unpickedCrystalsCount;
                    CrystalLottery.info.lastGenerated = economyData.resourceMaterialModel.crystalLastGenerated;
                }
				// Troop housings come from their own key and are read only when economy data
				// exists.
				TroopData troopData = LoadData<TroopData>(troopFilename);
				if (troopData != null)
				{
					economyData.troopHousings = troopData.troopHousings;
					if (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.ATTACK)
					{
						AttackInventory.GetSingleton().SetTroopHousings(economyData.troopHousings);
					}
				}
            }
            StaticGameUtility.economyData = economyData;
			StaticGameUtility.castleData = constructionData;
            StaticGameUtility.dataLoaded = true;
            // The seed is posted too, so the server keeps the new player's castle.
            if (seeded)
            {
                NetworkManager.GetSingleton().DoSaveCastle(ParseData<ConstructionData>(constructionData));
                NetworkManager.GetSingleton().DoSaveEconomy(ParseData<EconomyData>(economyData));
            }
        }
    }

    /// <summary>
    /// Posts the flagged changes at once, with no delay; with no change flagged nothing is saved.
    /// </summary>
    public void FlushChanges()
    {
        StartCoroutine(DoPostCastle(true));
        StartCoroutine(DoPostEconomy(true));
    }

    public void OnCastleChanged(bool force = false)
    {
        // The coroutine checks this flag, so when several calls fall within two seconds, the first
        // coroutine to finish saves and the others find the flag cleared.
        postCastle = true;
        StartCoroutine(DoPostCastle(force));
    }

    public void OnEconomyChanged(bool force = false)
    {
        postEconomy  = true;
        StartCoroutine(DoPostEconomy(force));
    }

    private System.Collections.IEnumerator DoPostCastle(bool force)
    {
        if (!force)
            yield return new WaitForSeconds(2);

        // Saving locally first also refreshes castleData, and that refreshed data is what gets
        // posted.
        if (postCastle)
        {
            SaveConstructionData(false);
            postCastle = false;
            NetworkManager.GetSingleton().DoSaveCastle(ParseData<ConstructionData>(StaticGameUtility.castleData));
        }
    }

    private System.Collections.IEnumerator DoPostEconomy(bool force)
    {
        if (!force)
            yield return new WaitForSeconds(2);
        
        if (postEconomy)
        {
            SaveEconomyData(false);
            postEconomy = false;
            NetworkManager.GetSingleton().DoSaveEconomy(ParseData<EconomyData>(StaticGameUtility.economyData));
        }
    }

    public void SaveConstructionData(bool sketch, bool export = false)
    {
        // In validate mode the scene is not serialized; the stored sketch is re-read and saved
        // unchanged.
        ConstructionData constructionData = !(GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.VALIDATE) ? ConstructionSingleton.GetSingleton().SerializeConstruction() : LoadData<ConstructionData>(sketchFilename);

        StoreData<ConstructionData>(!sketch ? constructionFilename : sketchFilename, constructionData, export);
        if (!sketch)
            StaticGameUtility.castleData = constructionData;
        else
            StaticGameUtility.sketchData = constructionData;
    }

    public void SaveEconomyData(bool sketch, bool export = false)
    {
        EconomyData economyData = ConstructionSingleton.GetSingleton().SerializeEconomy();
        // The serialized buildings are completed with live amounts from the resource manager, the
        // construction inventory and the crystal lottery.
        economyData.resourceMaterialModel.goldAmount = ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.GOLD);
        economyData.resourceMaterialModel.manaAmount = ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.MANA);
        economyData.resourceMaterialModel.crystalAmount = ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.CRYSTAL);
        economyData.resourceMaterialModel.woodCount = ConstructionInventory.GetSingleton().GetFreeMaterialCount(ConstructionPiece.PieceType.WOOD);
        economyData.resourceMaterialModel.stoneCount = ConstructionInventory.GetSingleton().GetFreeMaterialCount(ConstructionPiece.PieceType.STONE);
        economyData.resourceMaterialModel.unpickedCrystalsCount = CrystalLottery.info.count;
        economyData.resourceMaterialModel.crystalLastGenerated = CrystalLottery.info.lastGenerated;

        StoreData<EconomyData>(!sketch ? economyFilename : "sketch_economy_data", economyData, export);
        if (!sketch)
            StaticGameUtility.economyData = economyData;
        else
            StaticGameUtility.sketchEconomyData = economyData;
		
		// Troop housings go to PlayerPrefs even on export, because the export flag is not passed
		// on.
		TroopData troopData = new TroopData();
		troopData.troopHousings = economyData.troopHousings;
		StoreData<TroopData>(troopFilename, troopData);
    }

    public void SaveTroopHousingDataAfterAttack()
    {
		TroopData troopData = new TroopData();
		troopData.troopHousings = AttackInventory.GetSingleton().troopHousings;
		StoreData<TroopData>(troopFilename, troopData);
		StaticGameUtility.economyData.troopHousings = AttackInventory.GetSingleton().troopHousings;
		// Only gold and mana are refreshed here; the other economy fields keep their loaded
		// values.
		StaticGameUtility.economyData.resourceMaterialModel.goldAmount = StaticGameUtility.GetResource(ResourceManager.ResourceType.GOLD);
		StaticGameUtility.economyData.resourceMaterialModel.manaAmount = StaticGameUtility.GetResource(ResourceManager.ResourceType.MANA);
        // StoreData returns the XML it stored, and that same text is posted.
        NetworkManager.GetSingleton().DoSaveEconomy(StoreData<EconomyData>(economyFilename, StaticGameUtility.economyData));
    }

    public static ConstructionData ParseStringToConstructionData(string content)
    {
        return ParseXMLData<ConstructionData>(content);
    }
    
    private static EconomyData LoadEconomyDataFromResource(string resourceName)
    {
        // Returns null when the resource is missing or its text is empty; otherwise the text is
        // written into a memory stream for the serializer.
        TextAsset asset = (TextAsset) Resources.Load(resourceName);
        if (asset == null)
            return null;
        string xml = asset.text;
        if (xml.Length == 0)
            return null;
        XmlSerializer serializer = new XmlSerializer(typeof (EconomyData));
        using (var stream = new MemoryStream())
        {
            var writer = new StreamWriter(stream);
            writer.Write(xml);
            writer.Flush();
            stream.Position = 0;
            return serializer.Deserialize(stream) as EconomyData;
        }
    }

    private static ConstructionData LoadConstructionDataFromResource(string resourceName)
    {
        TextAsset asset = (TextAsset) Resources.Load(resourceName);
        if (asset == null)
            return null;
        string xml = asset.text;
        if (xml.Length == 0)
            return null;
        XmlSerializer serializer = new XmlSerializer(typeof (ConstructionData));

        MemoryStream stream = new MemoryStream();
        var writer = new StreamWriter(stream);
        writer.Write(xml);
        writer.Flush();
        stream.Position = 0;
        return serializer.Deserialize(stream) as ConstructionData;
    }

    public static T ParseXMLData<T>(string content) where T : class
    {
        var serializer = new XmlSerializer(typeof(T));
        var stream = new MemoryStream();
        var writer = new StreamWriter(stream);
        writer.Write(content);
        writer.Flush();
        stream.Position = 0;
        var readerSettings = new XmlReaderSettings();
        // With no resolver, external entities and DTD references in the content are not fetched.
        readerSettings.XmlResolver = null;
        using (XmlReader xmlReader = XmlReader.Create(stream, readerSettings))
        {
            // Malformed content makes Deserialize throw an InvalidOperationException rather than
            // return null.
            return serializer.Deserialize(xmlReader) as T;
        }
    }

    private T LoadData<T>(string pathToUse) where T : class
    {
        // A missing key reads as an empty string, which returns null and tells callers there is no
        // saved data.
        string xml = PlayerPrefs.GetString("" + pathToUse);
        if (xml.Length == 0)
            return null;
        else
        return ParseXMLData<T>(xml);
    }

    public static string ParseData<T>(T data)
    {
        XmlSerializer serializer = new XmlSerializer(typeof (T));
        var stream = new MemoryStream();
        var writer = new StreamWriter(stream);
		// Unindented output keeps the XML compact for PlayerPrefs and network posts.
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = false;
		settings.NewLineHandling = NewLineHandling.None;
		using (XmlWriter xmlWriter = XmlWriter.Create(writer, settings))
		{
			serializer.Serialize(xmlWriter, data);
		}
        // The XmlWriter is disposed before the flush and rewind, so all of its output is in the
        // stream when it is read back.
        writer.Flush();
        stream.Position = 0;
        var reader = new StreamReader(stream);
        return reader.ReadToEnd();
    }

    private string StoreData<T>(string pathToUse, T data, bool export = false) where T : class
    {
        string xml = ParseData<T>(data);
		if (!export) {
        	PlayerPrefs.SetString("" + pathToUse, xml);
		} else {
			// Example: with totalLevels 3 and pathToUse construction_data, the file is
			// pve_level_3-construction_data.xml in persistentDataPath.
			File.WriteAllText(Application.persistentDataPath + "/" + "pve_level_" + totalLevels + "-" + pathToUse + ".xml", xml);
		}
        // The XML is returned in both branches so callers can post it.
        return xml;
    }

    public static void Reset()
    {
        // Clears every PlayerPrefs key, not just the ones this manager writes.
        PlayerPrefs.DeleteAll();
        File.Delete(Application.persistentDataPath + "/" + constructionFilename);
        File.Delete(Application.persistentDataPath + "/" + sketchFilename);
        File.Delete(Application.persistentDataPath + "/" + economyFilename);
    }

    public void Export()
    {
		// Raised first: with 2 levels on disk the new files are numbered 3, and updateDictionary
		// then recounts.
		totalLevels = totalLevels + 1;
        SaveConstructionData(false, true);
        SaveEconomyData(false, true);

        updateDictionary();
    }

    /// <summary>
    /// Numbers exported levels from 1, one for each construction file; key n names the files that
    /// Export wrote for level n.
    /// </summary>
    public void updateDictionary()
    {
        levelFiles.Clear();
        DirectoryInfo folder = new DirectoryInfo(Application.persistentDataPath);
        FileSystemInfo[] entries = folder.GetFileSystemInfos();

        int key = 1;
        for (int i = 0; i < entries.Length; i = i + 1)
        {
            // Example: two matching entries give keys 1 and 2 and totalLevels 2, so the next
            // Export writes level 3.
            if (entries.GetValue(i).ToString().Contains("-construction_data.xml"))
            {
                // Named as StoreData names them, not taken from the directory order.
                string level = Application.persistentDataPath + "/" + "pve_level_" + key + "-";
                levelFiles.Add(key, new string[] { level + constructionFilename + ".xml", level + economyFilename + ".xml" });
                key++;
            }
        }
		totalLevels = levelFiles.Keys.Count;
    }

    public void Import()
    {
        updateDictionary();

        // A level number outside the indexed range leaves the current data and scene untouched.
        if (importLvlNumber > 0 && importLvlNumber <= levelFiles.Keys.Count)
        {
            importConstruction = levelFiles[importLvlNumber].GetValue(0).ToString();
            importEconomy = levelFiles[importLvlNumber].GetValue(1).ToString();

            StaticGameUtility.castleData = ParseXMLData<ConstructionData>(File.ReadAllText(importConstruction));
            StaticGameUtility.economyData = ParseXMLData<EconomyData>(File.ReadAllText(importEconomy));
            GameViewBehaviour.currentGameView = GameViewController.GameView.None;

            // The Init scene loads only after both static documents have been replaced.
            Application.LoadLevel("Init");
        }
    }
}
